/*
 * Shows one save slot on the title screen. Awake loads the file named FileName and shows the empty
 * or filled panel, the current chapter image and the unlocked endings. Selecting raises OnSelected
 * with the file name and the save, which is null for an empty slot. Deleting asks for confirmation
 * first. ReplaceWith carries collectibles and some notes from the current save into a new save,
 * writes it over this slot's file and reloads. Refresh runs again on every CurrentState change and
 * then invokes OnRefresh, which SlotChapterSelect uses to update its button.
 */
using Cysharp.Threading.Tasks;
using DG.Tweening;
using MimeDex.EventSystem;
using MimeDex.Extensions;
using Game.Gameplay;
using Game.UI.Utils;
using Game.Utilities.View;
using I2.Loc;
using InControl;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Game.UI.TitleScreen {
	[RequireComponent(typeof(CanvasGroup))]
	public class Slot : ViewComponent {
		[SerializeField]
		protected Image[] ChapterImages;

		[SerializeField]
		protected Image[] UnlockedEndings;

		[SerializeField]
		protected RectTransform DeleteButton;

		[SerializeField]
		protected RectTransform EmptySlotPanel;

		[SerializeField]
		protected RectTransform FilledSlotPanel;

		[SerializeField]
		protected TextMeshProUGUI LocationTextComponent;

		[SerializeField]
		protected string FileName;

		[SerializeField]
		protected BooleanUnityEvent OnNewGamePlus;

		[SerializeField]
		protected LoadEvent OnSelected;

		/// <summary>
		/// Starts as an empty lambda, so Refresh can invoke it even when nothing has subscribed.
		/// </summary>
		public System.Action OnRefresh = () => { };
		public bool IsNewGamePlus { get; private set; }
		public bool IsSelected => EventSystem.current.currentSelectedGameObject == FilledSlotPanel.gameObject;
		/// <summary>
		/// Read from the props the parent view passes in; SlotsController forwards its own
		/// IsAnimating value.
		/// </summary>
		public bool IsAnimating => this.GetProp<bool>("IsAnimating");
		public bool IsEmpty => saveGame == null;
		private SaveGame saveGame;

		public void OnSelect() {
			OnSelected.Invoke(FileName, saveGame);
		}

		public void OnDelete() {
			if (IsAnimating) {
				return;
			}

			ConfirmationDialog.Instance.Show(result => {
				if (result == DialogResult.Confirm) {
					saveGame = null;
					SaveService.Delete(FileName);
					Refresh();
				}
			});
		}

		/// <summary>
		/// Expects this slot to already hold a save, because both transfers read saveGame.mapData.
		/// The transfers run before Save so the carried data is written to disk, and the reload
		/// then makes saveGame match the file.
		/// </summary>
		public void ReplaceWith(SaveGame newSaveGame) {
			TransferCollectibles(newSaveGame);
			TransferNotes(newSaveGame);
			SaveService
				.GetStrategy()
				.Save(newSaveGame, FileName);

			LoadSaveFromDisk();
			SetupSlotData();
			Refresh();
		}

		private void TransferNotes(SaveGame newSaveGame) {
			// Only note keys 31 to 33 inclusive are carried over, and each one that exists is
			// written as 1 whatever its old value.
			for (int i = 31; i <= 33; i++) {
				if (saveGame.mapData.notes.ContainsKey(i)) {
					newSaveGame.mapData.notes[i] = 1;
				}
			}
		}

		private void TransferCollectibles(SaveGame newSaveGame) {
			if (saveGame.mapData.collectibles != null) {
				// Keys from the old save overwrite the same keys in the new one; keys that exist
				// only in the new save are kept.
				foreach (KeyValuePair<int, int> pair in saveGame.mapData.collectibles) {
					newSaveGame.mapData.collectibles[pair.Key] = pair.Value;
				}
			}
		}

		private void Awake() {
			LoadSaveFromDisk();
			SetupSlotData();
			Refresh();
		}

		private void LoadSaveFromDisk() {
			try {
				// If loading throws, the error is logged, the slot is treated as empty and the
				// file is deleted, so a damaged save shows as an empty slot.
				saveGame = SaveGame.Exists(FileName) ? SaveGame.Load(FileName) : null;
			} catch (Exception e) {
				Debug.LogError(e, this);
				saveGame = null;
				SaveService.Delete(FileName);
			}
		}

		private void SetupSlotData() {
			if (saveGame == null) return;

			SetupChapter();
			SetupNewGamePlus();
			UpdateTranslation();
		}

		private void SetupChapter() {
			// TryGetValue leaves 0 when a key is missing. Example: variable 3 = 4 with switch 458
			// unset shows chapter image 3; once switch 458 is nonzero, image 4 is shown. A chapter
			// index past the end of ChapterImages shows no image.
			saveGame.mapData.variables.TryGetValue(3, out int currentChapterID);
			saveGame.mapData.switches.TryGetValue(458, out int finBoss);
			if ((finBoss == 0) && (currentChapterID == 4))
				currentChapterID = 3;

			for (int i = 0; i < ChapterImages.Length; i++)
				ChapterImages[i].gameObject.SetActive(currentChapterID == i);
		}


		private void SetupNewGamePlus() {
			if (saveGame == null) {
				IsNewGamePlus = false;
				OnNewGamePlus.Invoke(false);
				return;
			}

			IsNewGamePlus = false; 

			// Ending collectibles beyond the number of UnlockedEndings images are skipped before
			// they are checked, so they never set IsNewGamePlus. Holding any checked ending
			// collectible makes the slot New Game Plus.
			for (int i = 0; i < EndingSaveUtils.ENDING_COLLECTIBLES.Length; i++) {
				if (i >= UnlockedEndings.Length) continue;
				if (EndingSaveUtils.HasCollectible(saveGame, EndingSaveUtils.ENDING_COLLECTIBLES[i])) {
					UnlockedEndings[i].gameObject.SetActive(true);
					IsNewGamePlus = true;
				} else {
					UnlockedEndings[i].gameObject.SetActive(false);
				}
			}
			OnNewGamePlus.Invoke(IsNewGamePlus);
		}

		[Game.Utilities.View.Watch("CurrentState")]
		private void OnCurrentStateChanged(MenuState newValue, MenuState oldValue) {
			Refresh();
		}

		private void Refresh() {
			EmptySlotPanel.gameObject.SetActive(IsEmpty);
			FilledSlotPanel.gameObject.SetActive(!IsEmpty);

			SetButtonEnabled(true);
			// SetupSlotData already calls SetupNewGamePlus when a save exists. The second call
			// also covers an empty slot, resetting IsNewGamePlus to false and raising the event.
			SetupSlotData();
			SetupNewGamePlus();
			OnRefresh();
		}

		private void UpdateTranslation() {
			if (saveGame.IsNewGame) {
				LocationTextComponent.text = LocalizationManager.GetTranslation("Scenes/NewGame");
				return;
			}

			// Looks up "Scenes/<sceneName>". A scene whose name starts with "Forest_" falls back
			// to the shared "Scenes/Forest" entry. If both lookups are empty, the location label
			// is hidden.
			var tag = "Scenes/{0}".FormatWith(saveGame.sceneName);
			var text = LocalizationManager.GetTranslation(tag);
			if (text.IsNullOrEmpty() && saveGame.sceneName.StartsWith("Forest_")) {
				text = LocalizationManager.GetTranslation("Scenes/Forest");
			}

			if (text.IsNullOrEmpty()) {
				Debug.LogError(tag + " is missing...");
				LocationTextComponent.gameObject.SetActive(false);
				return;
			}

			LocationTextComponent.text = text;
		}

		private void SetButtonEnabled(bool value) {
			GetComponent<CanvasGroup>().interactable = value;
		}

		private void Update() {
			// With a joypad there is no delete button; the Diary action deletes instead, but only
			// while this slot's filled panel is selected.
			DeleteButton.gameObject.SetActive(IControl.Mode != IControl.Modes.Joypad);

			if (IControl.Mode != IControl.Modes.Joypad) return;

			if (!IsSelected) return;

			if (IControl.Actions.Diary.WasPressed) {
				OnDelete();
			}
		}
	}
}
