/*
 * Component that makes _Language the current language, but only when the manager reports having
 * it; otherwise the current language stays unchanged. OnClick and ApplyLanguage do the same.
 */
using UnityEngine;
 
namespace I2.Loc
{
	[AddComponentMenu("I2/Localization/SetLanguage")]
	public class SetLanguage : MonoBehaviour 
	{
		public string _Language;

		void OnClick()
		{
			ApplyLanguage();
		}

        public void ApplyLanguage()
        {
            if (LocalizationManager.HasLanguage(_Language, true, true, true))
            {
                LocalizationManager.CurrentLanguage = _Language;
            }
        }
	}
}
