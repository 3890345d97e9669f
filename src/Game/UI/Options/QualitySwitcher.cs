/*
 * Lets the player pick the graphics quality level from a dropdown of translated QualitySettings
 * names. The choice is saved under the "Quality" PlayerPrefs key. The static Setup reapplies the
 * saved level, and Awake calls it before filling the options. On a language change the options are
 * rebuilt and reselected.
 */
using MimeDex.EventSystem;
using UnityEngine;

namespace Game.UI.Options
{
	[RequireComponent(typeof(TranslationManager))]
	[RequireComponent(typeof(DropdownWrapper))]
	public class QualitySwitcher : MonoBehaviour, ITranslatable
	{
		private DropdownWrapper dropdown;

		public static void Setup()
		{
			// Without a saved value the current quality level is left unchanged.
			if (PlayerPrefs.HasKey("Quality")) {
				QualitySettings.SetQualityLevel(PlayerPrefs.GetInt("Quality", 0), true);
			}
		}

		private void Awake()
		{
			Setup();

			dropdown = GetComponent<DropdownWrapper>();
			UpdateOptions();
		}

		private void OnEnable()
		{
			UpdateSelected();
			TranslationManager.LanguageChanged += TranslationManager_LanguageChanged;
		}

		private void OnDisable()
		{
			TranslationManager.LanguageChanged -= TranslationManager_LanguageChanged;
		}

		private void TranslationManager_LanguageChanged(string languageName)
		{
			UpdateOptions();
			UpdateSelected();
		}

		private void UpdateOptions()
		{
			dropdown.Clear();

			foreach (string optionName in QualitySettings.names)
			{
				string translatedOption = this.Translation(optionName.Trim());
				dropdown.AddOption(translatedOption);
			}
		}

		private void UpdateSelected()
		{
			// Listeners are removed while the value is set in code, so showing the current level
			// doesn't write it back. Assigning -1 first makes the dropdown refresh even when the
			// value is unchanged.
			dropdown.onValueChanged.RemoveAllListeners();
			dropdown.value = -1;
			dropdown.value = QualitySettings.GetQualityLevel();
			dropdown.onValueChanged.AddListener(OnValueChange);
		}

		public void OnValueChange(int index)
		{
			PlayerPrefs.SetInt("Quality", index);
			QualitySettings.SetQualityLevel(index, true);
		}
	}
}
