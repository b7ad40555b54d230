/*
 * Component that, once its Start runs, tells the localization manager to enable culture info
 * changes.
 */
using UnityEngine;
using I2.Loc;

namespace I2.Loc
{
	public class AutoChangeCultureInfo : MonoBehaviour
	{
		public void Start()
		{
            LocalizationManager.EnableChangingCultureInfo(true);
		}
	}
}
