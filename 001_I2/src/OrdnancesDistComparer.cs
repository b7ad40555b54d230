using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// /// ordnances comparer, used for custom comparison (only compare routine for torpedoes done by distance)
/// </summary>
public class OrdnancesDistComparer : IComparer<GameObject>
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
    //all waves that are not torpedos are before torpedo waves
    if (!lhs.GetComponent<OrdnanceWave>().torpedoeWave)
		{
			  return rhs.GetComponent<OrdnanceWave>().torpedoeWave ? -1 : 0;
		}
	// all waves that are torpedos are after non torpedo waves
	if (!rhs.GetComponent<OrdnanceWave>().torpedoeWave)
	{
			  return 1;
	}
	//then torpedo waves are sorted by distance to target
	if (lhs.GetComponent<OrdnanceWave>().distanceToTarget < rhs.GetComponent<OrdnanceWave>().distanceToTarget)
    {
      return -1;
    }
    if (lhs.GetComponent<OrdnanceWave>().distanceToTarget == rhs.GetComponent<OrdnanceWave>().distanceToTarget)
    {
      return 0;
    }
    return 1;
  }
}
