// Stand-in for I2 Localization (library, not rebuilt): languages and terms read from the term table
// src/Resources/I2Languages.tsv (a header `Key<TAB>English [en]<TAB>...`, then one row per term), the current language
// and its change event.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace I2.Loc
{
    /// <summary>The languages, the current one, and the translations of the terms.</summary>
    public static class LocalizationManager
    {
        public delegate void OnLocalizeCallback();

        /// <summary>Raised when the current language changes.</summary>
        public static event OnLocalizeCallback OnLocalizeEvent;

        static List<string> languages;
        static List<string> codes;
        static Dictionary<string, string[]> terms;
        static int current;

        public static string CurrentLanguage
        {
            get => Load() ? languages[current] : null;
            set
            {
                int index = Load() ? languages.IndexOf(value) : -1;
                if (index >= 0 && index != current)
                {
                    current = index;
                    OnLocalizeEvent?.Invoke();
                }
            }
        }

        public static string CurrentLanguageCode => Load() ? codes[current] : null;

        public static List<string> GetAllLanguages(bool SkipDisabled = true) => Load() ? new List<string>(languages) : new List<string>();

        public static bool HasLanguage(string language) => Load() && languages.Contains(language);

        /// <summary>The term in the current language, or null when the table lacks it.</summary>
        public static string GetTranslation(string Term) => TryGetTranslation(Term, out var translation) ? translation : null;

        public static string GetTermTranslation(string Term) => GetTranslation(Term);

        public static bool TryGetTranslation(string Term, out string Translation)
        {
            Translation = null;
            if (Term == null || !Load() || !terms.TryGetValue(Term, out var row) || current >= row.Length || row[current].Length == 0)
            {
                return false;
            }
            Translation = row[current];
            return true;
        }

        /// <summary>Reads the term table once; false when there is none.</summary>
        static bool Load()
        {
            if (terms != null)
            {
                return languages.Count > 0;
            }
            languages = new List<string>();
            codes = new List<string>();
            terms = new Dictionary<string, string[]>();
            var asset = Resources.Load<TextAsset>("I2Languages");
            if (asset == null)
            {
                return false;
            }
            var lines = asset.text.Replace("\r", "").Split('\n');
            foreach (var column in lines[0].Split('\t')[1..])
            {
                // "English [en]": the name, then the code in brackets.
                int open = column.IndexOf(" [", StringComparison.Ordinal);
                languages.Add(open < 0 ? column : column.Substring(0, open));
                codes.Add(open < 0 ? column : column.Substring(open + 2).TrimEnd(']'));
            }
            foreach (var line in lines[1..])
            {
                var cells = line.Split('\t');
                if (cells[0].Length > 0)
                {
                    terms[cells[0]] = cells[1..];
                }
            }
            return languages.Count > 0;
        }
    }

    /// <summary>A term that converts to its translation in the current language.</summary>
    [Serializable]
    public struct LocalizedString
    {
        public string mTerm;

        public static implicit operator string(LocalizedString s) => s.ToString();

        public override string ToString() => LocalizationManager.GetTranslation(mTerm);
    }

    /// <summary>Shows a string field as a choice of terms in the editor.</summary>
    public class TermsPopup : PropertyAttribute
    {
        public TermsPopup(string filter = null)
        {
        }
    }
}
