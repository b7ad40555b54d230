/*
 * Base component that joins the manager's parameter providers while enabled and leaves them on
 * disable; subclasses override GetParameterValue, whose base returns null.
 */
using UnityEngine;
using System.Collections.Generic;

namespace I2.Loc
{
	public class RegisterGlobalParameters : MonoBehaviour, ILocalizationParamsManager
	{
		#region MonoBehaviour Functions

		public virtual void OnEnable()
		{
			// The Contains check stops a duplicate entry and a second full relocalize when the
			// component is already registered.
			if (!LocalizationManager.ParamManagers.Contains(this))
			{
				LocalizationManager.ParamManagers.Add( this );
				LocalizationManager.LocalizeAll(true);
			}
		}

		public virtual void OnDisable()
		{
			LocalizationManager.ParamManagers.Remove(this); 
		}

		#endregion
		

		public virtual string GetParameterValue( string ParamName )
		{
			return null;
		}
	} 
}
