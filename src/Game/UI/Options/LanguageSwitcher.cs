/*
 * Lists every I2 language in a dropdown and selects the current one. Each label comes from
 * languageNames when a mapping exists and is otherwise the raw language name. A selection sets
 * TranslationManager.CurrentLanguage and saves PlayerPrefs.
 */
using MimeDex.EventSystem;
using I2.Loc;
using UnityEngine;
using UnityEngine.Events;
using Unity.CustomSerialization;

namespace Game.UI.Options
{
  [System.Serializable]
  public class LocDictionary : SerializableDictionary<string, string>
  {

  }

  [RequireComponent(typeof(DropdownWrapper))]
  [RequireComponent(typeof(TranslationManager))]
  public class LanguageSwitcher : MonoBehaviour
  {
    [TermsPopup()]
    [SerializeField]
    protected string languageNamesKey = "UI/Options/LanguageNames";

    [SerializeField]
    protected LocDictionary languageNames;

    private DropdownWrapper dropdown;
    private int index;

    System.Collections.Generic.List<string> languages;

    void Awake()
    {
      dropdown = GetComponent<DropdownWrapper>();
      languages = LocalizationManager.GetAllLanguages(true);
      for (var i = 0; i < languages.Count; ++i)
      {
        dropdown.AddOption(languageNames.ContainsKey(languages[i]) ? languageNames[languages[i]] : languages[i]);
        if (TranslationManager.CurrentLanguage == languages[i])
        {
          index = i;
        }
      }
    }

    private void OnEnable()
    {
      // Recomputed here because the language may have changed while the object was disabled. If no
      // entry matches, the previous index is kept.
      for (var i = 0; i < languages.Count; ++i)
      {
        if (TranslationManager.CurrentLanguage == languages[i])
        {
          index = i;
        }
      }

      // Listeners are removed before the value assignments, so setting the selection never calls
      // OnValueChange. The listener is re-added once per enable, so it does not pile up.
      dropdown.onValueChanged.RemoveAllListeners();

      dropdown.value = -1;
      dropdown.value = index;

      dropdown.onValueChanged.AddListener(OnValueChange);
    }

    public void OnValueChange(int index)
    {
      TranslationManager.CurrentLanguage = languages[index];
      PlayerPrefs.Save();
    }
  }
}
