/*
 * Offers VSync as an Enabled/Disabled dropdown. VSync counts as disabled exactly when the
 * OPTION_NAME PlayerPrefs key exists, whatever its value. Setup applies the setting, and Awake and
 * every change call it.
 */
using MimeDex.EventSystem;
using UnityEngine;

namespace Game.UI.Options
{
	[RequireComponent(typeof(TranslationManager))]
	[RequireComponent(typeof(DropdownWrapper))]
	public class VSyncSwitcher : MonoBehaviour, ITranslatable
	{
		private const string OPTION_NAME = "VSyncDisaled";
		
		private DropdownWrapper dropdown;

		public static void Setup()
		{
			if (PlayerPrefs.HasKey(OPTION_NAME))
			{
				// Disabled turns vsync off and sets the frame rate target to -1, the platform
				// default.
				QualitySettings.vSyncCount = 0;
				Application.targetFrameRate = -1;
			}
			else
			{
				// Enabled syncs to every vertical blank and caps the frame rate at 60.
				QualitySettings.vSyncCount = 1;
				Application.targetFrameRate = 60;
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
			dropdown.AddOption(this.Translation("Enabled"));
			dropdown.AddOption(this.Translation("Disabled"));
		}

		private void UpdateSelected()
		{
			dropdown.onValueChanged.RemoveAllListeners();
			dropdown.value = -1;
			// Index 1 (Disabled) whenever the key exists.
			dropdown.value = PlayerPrefs.HasKey(OPTION_NAME) ? 1 : 0;
			dropdown.onValueChanged.AddListener(OnValueChange);
		}

		public void OnValueChange(int index)
		{
			// Index 0 deletes the key, and any other index creates it.
			if (index == 0)
				PlayerPrefs.DeleteKey(OPTION_NAME);
			else
				PlayerPrefs.SetInt(OPTION_NAME, 1);

			Setup();
		}
	}
}
