/*
 * Translates UI text under this object with TranslationManager. Text and TextMeshProUGUI
 * components are looked up by their GameObject's name, and dropdown options by their original
 * text. ApplyTranslation runs in Start, on each LanguageChanged event while enabled, and on
 * re-enable after the first run. It skips the work when the language equals the one last applied.
 */
using System.Collections.Generic;
using MimeDex.EventSystem;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(TranslationManager))]
public class UITranslator : MonoBehaviour
{
    protected TranslationManager translate;

    /// <summary>
    /// Stays null until the first ApplyTranslation, so OnEnable leaves the first translation to
    /// Start.
    /// </summary>
    string lastLanguage = null;

    /// <summary>Each dropdown option's key: its text when first seen, before any translation.</summary>
    readonly Dictionary<object, string> optionKeys = new Dictionary<object, string>();

    /// <summary>
    /// The first call stores the current text as the key; later calls return that stored key
    /// whatever the text is now.
    /// </summary>
    string OptionKey(object option, string text) => optionKeys.TryGetValue(option, out var key) ? key : optionKeys[option] = text;

    void Start()
    {
        ApplyTranslation();
    }

    void OnEnable()
    {
        translate = GetComponent<TranslationManager>();
        TranslationManager.LanguageChanged += TranslationManager_LanguageChanged;

        if (lastLanguage != null)
            ApplyTranslation();
    }
    void OnDisable()
    {
        TranslationManager.LanguageChanged -= TranslationManager_LanguageChanged;
    }

    private void TranslationManager_LanguageChanged(string languageName)
    {
        Debug.LogFormat(this, "Changed language to: {0}", languageName);
        ApplyTranslation();
    }
    /// <summary>
    /// Returns the translation if present, otherwise defaultValue, otherwise the key itself. For
    /// example, a missing "PlayButton" with a default of "Play" gives "Play".
    /// </summary>
    public string Translate(string key, string defaultValue = null)
    {
        if (translate.ContainsKey(key))
        {
            return translate[key];
        }
        else
        {
            return defaultValue ?? key;
        }
    }
    public virtual void ApplyTranslation()
    {
        if (lastLanguage == TranslationManager.CurrentLanguage) return;

        lastLanguage = TranslationManager.CurrentLanguage;

        var components = GetComponentsInChildren<Text>();
        var tmpComponents = GetComponentsInChildren<TextMeshProUGUI>();

        foreach (Text c in components)
        {
            // The key is the object name, which doesn't change, so switching language again still
            // finds the entry; the current text is the fallback.
            c.text = Translate(c.gameObject.name, c.text);
        }
        foreach (TextMeshProUGUI c in tmpComponents)
        {
            c.text = Translate(c.gameObject.name, c.text);
        }

        var dropdowns = GetComponentsInChildren<Dropdown>();
        var tmpDropdowns = GetComponentsInChildren<TMP_Dropdown>();

        foreach (var dd in dropdowns)
        {
            foreach (var o in dd.options)
            {
                // Dropdown options are keyed by the text they had before the first translation.
                o.text = Translate(OptionKey(o, o.text));
            }
        }

        foreach (var dd in tmpDropdowns)
        {
            foreach (var o in dd.options)
            {
                o.text = Translate(OptionKey(o, o.text));
            }
        }
    }
}
