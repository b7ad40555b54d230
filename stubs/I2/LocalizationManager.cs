// Stand-in for the rest of I2 Localization (I2.Loc.LocalizationManager, ILocalizationParamsManager);
// the files in 001_I2/src/I2/Loc are the project's own. A small working manager over the language file
// shipped with the game: Resources/I2Languages.csv beside the program (copied from 001_I2/Resources),
// first row "Key,<language>,<language>...", then one row a term. A term with no entry (or an empty
// cell) answers the term itself. Parameters {[NAME]} are filled from the given manager, then from
// ParamManagers. The chosen language is kept in PlayerPrefs ("I2 Language").
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

namespace I2.Loc
{
    public interface ILocalizationParamsManager
    {
        string GetParameterValue(string Param);
    }

    public static class LocalizationManager
    {
        const string LanguagePref = "I2 Language";

        static List<string> languages;
        static Dictionary<string, string[]> terms;
        static string currentLanguage;
        static bool changeCultureInfo;
        static CultureInfo startCulture;
        static readonly Dictionary<string, CultureInfo> cultures = new Dictionary<string, CultureInfo>();

        public static List<ILocalizationParamsManager> ParamManagers = new List<ILocalizationParamsManager>();

        public static event Action OnLocalizeEvent;

        public static string CurrentLanguage
        {
            get
            {
                Load();
                return currentLanguage;
            }
            set
            {
                Load();
                string language = FindLanguage(value, true);
                if (language == null || language == currentLanguage)
                    return;
                currentLanguage = language;
                PlayerPrefs.SetString(LanguagePref, language);
                ApplyCulture();
                LocalizeAll(true);
            }
        }

        public static bool IsRight2Left
        {
            get
            {
                CultureInfo culture = CultureOf(CurrentLanguage);
                return culture != null && culture.TextInfo.IsRightToLeft;
            }
        }

        /// <summary>
        /// Initialize and SkipDisabled are ignored here: the file is read on first use anyway, and
        /// no language is marked disabled, so every column of the file counts, unlike I2
        /// Localization, where SkipDisabled makes a disabled language count as missing.
        /// </summary>
        public static bool HasLanguage(string Language, bool AllowDiscartingRegion = true, bool Initialize = true, bool SkipDisabled = true)
        {
            Load();
            return FindLanguage(Language, AllowDiscartingRegion) != null;
        }

        public static string GetTermTranslation(string Term, bool FixForRTL = true, int maxLineLengthForRTL = 0, bool ignoreRTLnumbers = true)
        {
            // the languages in the file are written left to right: there is nothing to fix for RTL
            string language = CurrentLanguage;
            string[] row;
            if (Term == null || !terms.TryGetValue(Term, out row))
                return Term;
            int column = languages.IndexOf(language);
            if (column < 0 || column >= row.Length || string.IsNullOrEmpty(row[column]))
                return Term;
            return row[column];
        }

        public static void ApplyLocalizationParams(ref string translation, ILocalizationParamsManager localParametersManager)
        {
            if (translation == null)
                return;
            StringBuilder result = new StringBuilder();
            int index = 0;
            while (index < translation.Length)
            {
                int start = translation.IndexOf("{[", index, StringComparison.Ordinal);
                int end = start < 0 ? -1 : translation.IndexOf("]}", start + 2, StringComparison.Ordinal);
                if (end < 0)
                {
                    result.Append(translation, index, translation.Length - index);
                    break;
                }
                result.Append(translation, index, start - index);
                string param = translation.Substring(start + 2, end - start - 2);
                string value = localParametersManager != null ? localParametersManager.GetParameterValue(param) : null;
                for (int i = 0; value == null && i < ParamManagers.Count; i++)
                    value = ParamManagers[i].GetParameterValue(param);
                result.Append(value ?? translation.Substring(start, end + 2 - start));
                index = end + 2;
            }
            translation = result.ToString();
        }

        public static void LocalizeAll(bool Force = false)
        {
            Action handlers = OnLocalizeEvent;
            if (handlers != null)
                handlers();
        }

        public static void EnableChangingCultureInfo(bool bEnable)
        {
            changeCultureInfo = bEnable;
            ApplyCulture();
        }

        /// <summary>Forgets the language chosen, the handlers and the parameter managers (with the engine's world).</summary>
        internal static void Reset()
        {
            languages = null;
            terms = null;
            currentLanguage = null;
            OnLocalizeEvent = null;
            ParamManagers.Clear();
            if (startCulture != null)
                CultureInfo.CurrentCulture = startCulture;
            changeCultureInfo = false;
            startCulture = null;
        }

        static void Load()
        {
            if (terms != null)
                return;
            languages = new List<string>();
            terms = new Dictionary<string, string[]>();
            string file = Path.Combine(Resources.Folder, "I2Languages.csv");
            if (File.Exists(file))
            {
                List<string[]> rows = ReadCsv(File.ReadAllText(file, Encoding.UTF8));
                if (rows.Count > 0)
                {
                    // column 0 is the term, then one column a language
                    languages.AddRange(rows[0].Skip(1).Select(l => l.Trim()));
                    foreach (string[] row in rows.Skip(1))
                        if (row.Length > 0 && row[0].Length > 0)
                            terms[row[0]] = row.Skip(1).ToArray();
                }
            }
            else
                Debug.LogError("I2 Localization: no language file at " + file);
            string saved = PlayerPrefs.GetString(LanguagePref, "");
            currentLanguage = FindLanguage(saved, true) ?? languages.FirstOrDefault();
        }

        // The language of the file that the name means: the same name, or with AllowDiscartingRegion the
        // same name without its region ("English (Canada)" is "English").
        static string FindLanguage(string name, bool allowDiscardingRegion)
        {
            if (string.IsNullOrEmpty(name))
                return null;
            if (languages.Contains(name))
                return name;
            if (!allowDiscardingRegion)
                return null;
            string bare = WithoutRegion(name);
            return languages.FirstOrDefault(l => string.Equals(WithoutRegion(l), bare, StringComparison.OrdinalIgnoreCase));
        }

        static string WithoutRegion(string name)
        {
            int paren = name.IndexOf('(');
            return (paren < 0 ? name : name.Substring(0, paren)).Trim();
        }

        static void ApplyCulture()
        {
            if (!changeCultureInfo || string.IsNullOrEmpty(currentLanguage))
                return;
            CultureInfo culture = CultureOf(currentLanguage);
            if (culture == null)
                return;
            if (startCulture == null)
                startCulture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = culture;
        }

        // The neutral culture whose English name is the language's, if the machine knows it.
        static CultureInfo CultureOf(string language)
        {
            if (string.IsNullOrEmpty(language))
                return null;
            CultureInfo culture;
            if (!cultures.TryGetValue(language, out culture))
            {
                string bare = WithoutRegion(language);
                culture = CultureInfo.GetCultures(CultureTypes.NeutralCultures)
                    .FirstOrDefault(c => !string.IsNullOrEmpty(c.Name) && string.Equals(c.EnglishName, bare, StringComparison.OrdinalIgnoreCase));
                cultures[language] = culture;
            }
            return culture;
        }

        // CSV: comma-separated, a field in double quotes may hold commas, line breaks and "" for a quote.
        static List<string[]> ReadCsv(string text)
        {
            var rows = new List<string[]>();
            var row = new List<string>();
            var field = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (quoted)
                {
                    if (c == '"' && i + 1 < text.Length && text[i + 1] == '"') { field.Append('"'); i++; }
                    else if (c == '"') quoted = false;
                    else field.Append(c);
                }
                else if (c == '"') quoted = true;
                else if (c == ',') { row.Add(field.ToString()); field.Clear(); }
                else if (c == '\r') { }
                else if (c == '\n')
                {
                    row.Add(field.ToString()); field.Clear();
                    rows.Add(row.ToArray()); row.Clear();
                }
                else field.Append(c);
            }
            if (field.Length > 0 || row.Count > 0)
            {
                row.Add(field.ToString());
                rows.Add(row.ToArray());
            }
            return rows;
        }
    }
}
