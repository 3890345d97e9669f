/*
 * Fills a dropdown with translated names for three fullscreen modes, selects the one currently in
 * use and applies whichever the user picks. Options are rebuilt whenever the language changes.
 * isInitializing stays true from the start of each rebuild until two frames later, so
 * OnValueChanged ignores selections made while the list is being filled.
 */
using System.Collections;
using System.Linq;
using MimeDex.EventSystem;
using UnityEngine;

namespace Game.UI.Options
{
  [RequireComponent(typeof(DropdownWrapper))]
  public class FullscreenModeSwitcher : MonoBehaviour, ITranslatable
  {
    /// <summary>
    /// Dropdown indices map directly onto this array's order, both when filling the list and when
    /// applying a choice.
    /// </summary>
    readonly FullScreenMode[] FULLSCREEN_MODES = new[]
    {
      FullScreenMode.ExclusiveFullScreen,
      FullScreenMode.FullScreenWindow,
      FullScreenMode.Windowed
    };

    private string[] fullscreenModeNames;

    private DropdownWrapper dropdown;

    private bool isInitializing = true;

    IEnumerator Start()
    {
      dropdown = GetComponent<DropdownWrapper>();
        // Enum names are used as translation keys for the labels.
        fullscreenModeNames = FULLSCREEN_MODES
        .Select(e => System.Enum.GetName(typeof(FullScreenMode), e))
        .ToArray();
      // Populate the fullscreen mode dropdown
      yield return StartCoroutine(ReloadOptions());
    }

    private void OnEnable()
    {
      TranslationManager.LanguageChanged += TranslationManager_LanguageChanged;
    }

    private void OnDisable()
    {
      TranslationManager.LanguageChanged -= TranslationManager_LanguageChanged;
    }

    private void TranslationManager_LanguageChanged(string languageName)
    {
      StartCoroutine(ReloadOptions());
      
    }

    IEnumerator ReloadOptions()
    {
      isInitializing = true;
      
      int currentIndex = UpdateOptions();
      UpdateSelected(currentIndex);
      yield return 0;

      // Wait for I2 to load the code for the language selected by default
      yield return 0;
      isInitializing = false;
    }

    void UpdateSelected(int currentIndex)
    {
      // Runs while isInitializing is true, so neither assignment changes the screen mode through
      // OnValueChanged.
      dropdown.value = -1;
      dropdown.value = currentIndex;
    }

    int UpdateOptions()
    {
      var currentIndex = 0;
      dropdown.Clear();

      for (int idx = 0; idx < fullscreenModeNames.Length; idx++)
      {
        var fullscreenModeName = fullscreenModeNames[idx];

        // If the current mode is not listed, for example MaximizedWindow, currentIndex stays 0 and
        // ExclusiveFullScreen is shown as selected.
        if (Screen.fullScreenMode == FULLSCREEN_MODES[idx])
        {
          currentIndex = idx;
        }

        dropdown.AddOption(this.Translation(fullscreenModeName));
      }

      return currentIndex;
    }



    public void OnValueChanged(int newValue)
    {
      if (isInitializing)
      {
        return;
      }

      Screen.fullScreenMode = FULLSCREEN_MODES[newValue];

      Debug.Log($"On value changed: {newValue} {Screen.fullScreenMode} {FULLSCREEN_MODES[newValue]}");
    }

    T ITranslatable.GetComponent<T>()
    {
      return GetComponent<T>();
    }
  }
}
