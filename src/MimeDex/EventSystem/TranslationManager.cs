using System;
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;

namespace MimeDex.EventSystem
{
    /// <summary>An object whose texts are translated, through its TranslationManager when it has one.</summary>
    public interface ITranslatable
    {
        T GetComponent<T>();
    }

    /// <summary>An asset that names the translation terms it uses.</summary>
    public interface IUsingTranslations
    {
        IEnumerable<string> GetLocalizedKeys();
    }

    /// <summary>Translation shortcuts of translatable objects.</summary>
    public static class TranslatableExtensions
    {
        /// <summary>The key's text in the current language; the key itself when the table lacks it.</summary>
        public static string Translation(this ITranslatable translatable, string key)
        {
            var manager = translatable.Translation();
            return manager != null ? manager[key] : TranslationManager.Translate(key);
        }

        public static TranslationManager Translation(this ITranslatable translatable) => translatable.GetComponent<TranslationManager>();
    }

    /// <summary>The texts of the current language, over I2 Localization's term table; the chosen language is kept in PlayerPrefs.</summary>
    public partial class TranslationManager : MonoBehaviour
    {
        const string LanguagePref = "Language";

        static bool restored;

        public static event Action<string> LanguageChanged;

        /// <summary>The last key translated.</summary>
        public static string LastKey { get; private set; }

        public static string CurrentLanguage
        {
            get
            {
                Restore();
                return LocalizationManager.CurrentLanguage;
            }
            set
            {
                if (value == CurrentLanguage || !LocalizationManager.HasLanguage(value))
                {
                    return;
                }
                LocalizationManager.CurrentLanguage = value;
                PlayerPrefs.SetString(LanguagePref, value);
                LanguageChanged?.Invoke(value);
            }
        }

        public bool ContainsKey(string key) => HasTerm(key);

        public string this[string key] => Translate(key);

        internal static bool HasTerm(string key)
        {
            Restore();
            return LocalizationManager.TryGetTranslation(key, out _);
        }

        internal static string Translate(string key)
        {
            Restore();
            LastKey = key;
            return LocalizationManager.GetTranslation(key) ?? key;
        }

        static void Restore()
        {
            if (!restored)
            {
                restored = true;
                var stored = PlayerPrefs.GetString(LanguagePref);
                if (LocalizationManager.HasLanguage(stored))
                {
                    LocalizationManager.CurrentLanguage = stored;
                }
            }
        }
    }
}
