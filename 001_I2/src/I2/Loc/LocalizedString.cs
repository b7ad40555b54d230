/*
 * Serializable term holder that converts implicitly from a string, storing it as the term, and to
 * a string, translating the term and applying global parameters.
 */
using UnityEngine;

namespace I2.Loc
{
	[System.Serializable]
	public struct LocalizedString
	{
		public string mTerm;
		public bool mRTL_IgnoreArabicFix;
		public int mRTL_MaxLineLength;
		public bool mRTL_ConvertNumbers;

		public static implicit operator string( LocalizedString s ) 
		{ 
			return s.ToString(); 
		}
		public static implicit operator LocalizedString( string term) 
		{ 
			return new LocalizedString{ mTerm = term }; 
		}
		
		public override string ToString()
		{
			// The fields are inverted into the call, so with defaults (all false) the RTL fix is
			// on and ignoreNumbers is true.
			string translation = LocalizationManager.GetTermTranslation(mTerm, !mRTL_IgnoreArabicFix, mRTL_MaxLineLength, !mRTL_ConvertNumbers);
			LocalizationManager.ApplyLocalizationParams (ref translation, null);
			return translation;
		}
	}
}
