using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// ordnances comparer, used for custom comparison (wave
/// </summary>
public class OrdnancesComparer : IComparer<GameObject>
{
  public int Compare(GameObject lhs, GameObject rhs)
  {
    if (lhs == rhs)
    {
      return 0;
    }
    if (lhs == null && rhs == null)
    {
      return 0;
    }
    else if (lhs == null)
    {
      return -1;
    }
    else if (rhs == null)
    {
      return 1;
    }
    //torpedo waves are the last to be sorted
	if (lhs.GetComponent<OrdnanceWave>().torpedoeWave && !rhs.GetComponent<OrdnanceWave>().torpedoeWave)
		{
			  return 1;
		}
	//first non torpedoe ordnance type
	if (!lhs.GetComponent<OrdnanceWave>().torpedoeWave && rhs.GetComponent<OrdnanceWave>().torpedoeWave)
	{
			  return -1;
	}
    return 0;
  }
}
