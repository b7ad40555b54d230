/*
 * Keeps a UI Dropdown on the same object filled with translations of _Terms. It refills at Start,
 * on each enable and on every localize event from the manager. Start subscribes and OnDestroy
 * unsubscribes, so the event stops reaching a destroyed component. Refills are skipped while the
 * component or object is inactive, or while no language is set yet.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

namespace I2.Loc
{
	[AddComponentMenu("I2/Localization/Localize Dropdown")]
	public class LocalizeDropdown : MonoBehaviour 
	{
		public List<string> _Terms = new List<string>();

		#region MonoBehaviour Functions

		public void Start ()
		{
			LocalizationManager.OnLocalizeEvent += OnLocalize;
			OnLocalize();
		}

		public void OnDestroy()
		{
			LocalizationManager.OnLocalizeEvent -= OnLocalize;
		}
	
		void OnEnable ()
		{
			OnLocalize ();
		}

		public void OnLocalize()
		{
			if (!enabled || gameObject==null || !gameObject.activeInHierarchy)
				return;
			
			// If there is no language registered yet, then wait until it does before doing anything
			if (string.IsNullOrEmpty(LocalizationManager.CurrentLanguage))
				return;

			UpdateLocalization ();
		}
		#endregion

		#region Load Dropdown

		public void UpdateLocalization ()
		{
            Dropdown pDropDown = GetComponent<Dropdown>();
			if (pDropDown==null)
				return;

			// Options are rebuilt in _Terms order, so option index i shows the translation of
			// _Terms[i]; RefreshShownValue then redraws the caption for the selected index.
			pDropDown.options.Clear();
			foreach( var term in _Terms)
			{
				var translation = LocalizationManager.GetTermTranslation(term);
                pDropDown.options.Add(new Dropdown.OptionData(translation));
			}
            pDropDown.RefreshShownValue();
		}
		#endregion
	}
}
