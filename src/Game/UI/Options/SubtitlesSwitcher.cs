/*
 * Presents a yes/no subtitles dropdown built from the translated yesNoKeys. The chosen index is
 * stored under the "Subtitles" PlayerPrefs key and is only stored here. When the language changes,
 * the options are retranslated and reselected.
 */
using MimeDex.EventSystem;
using UnityEngine;

namespace Game.UI.Options
{
	[RequireComponent(typeof(TranslationManager))]
	[RequireComponent(typeof(DropdownWrapper))]
	public class SubtitlesSwitcher : MonoBehaviour, ITranslatable
	{
		[SerializeField] protected string[] yesNoKeys = new []{"Yes", "No"};
		
		private DropdownWrapper dropdown;

		private void Awake()
		{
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

			for (var i = 0; i < yesNoKeys.Length; i++)
			{
				var key = yesNoKeys[i];
				
				var translatedOption = this.Translation(key);
				dropdown.AddOption(translatedOption);
			}
		}

		private void UpdateSelected()
		{
			dropdown.onValueChanged.RemoveAllListeners();
			dropdown.value = -1;
			// Defaults to index 0, which is "Yes" with the default keys.
			dropdown.value = PlayerPrefs.GetInt("Subtitles", 0);
			dropdown.onValueChanged.AddListener(OnValueChange);
		}

		public void OnValueChange(int index)
		{
			// The raw index is stored, so its meaning follows the order of yesNoKeys.
			PlayerPrefs.SetInt("Subtitles", index);
		}
	}
}
