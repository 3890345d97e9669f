/*
 * Adds chapter selection to a Slot on the same object. The chapter-select button follows the
 * slot's IsNewGamePlus flag, both every frame and on each slot refresh. Choosing a chapter in
 * ChapterSelectWindow builds a save for that chapter and hands it to Slot.ReplaceWith. The
 * OnRefresh handler is added in Awake and removed in OnDestroy.
 */
using MimeDex.EventSystem;
using MimeDex.Extensions;
using Game.UI.Utils;
using InControl;
using UnityEngine;

namespace Game.UI.TitleScreen {
	[RequireComponent(typeof(Slot))]
	public class SlotChapterSelect : MonoBehaviour {
		[SerializeField]
		protected TextAsset[] chapters;

		[Required]
		[SerializeField]
		protected ChapterSelectWindow chapterSelectWindow;

		[Required]
		[SerializeField]
		protected GameObject chapterSelectButton;

		[Required]
		[SerializeField]
		protected GameObject joypadButton;

		private Slot slot;

		private void Awake() {
			slot = GetComponent<Slot>();
			slot.OnRefresh += Refresh;
		}

		private void OnDestroy() {
			slot.OnRefresh -= Refresh;
		}

		public void SelectChapter() {
			chapterSelectWindow.Open(chapterID => {
				var save = GetSave(chapterID);
				// Stamps the chosen save with the current UTC time before it overwrites the slot.
				save.time = System.DateTime.UtcNow;
				slot.ReplaceWith(save);
			});
		}

		public void Update() {
			chapterSelectButton.SetActive(slot.IsNewGamePlus);

			if (IControl.Mode != IControl.Modes.Joypad) return;

			if (!slot.IsSelected) return;

			// The joypad prompt is only updated in joypad mode while this slot is selected; the
			// CombineItems action then opens the chapter window.
			joypadButton.SetActive(slot.IsNewGamePlus);
			if (IControl.Actions.CombineItems.WasPressed) {
				SelectChapter();
			}
		}

		private void Refresh() {
			chapterSelectButton.SetActive(slot.IsNewGamePlus);
		}

		/// <summary>
		/// The chosen id indexes the chapters array. A null entry yields a blank save with Unset
		/// positions, a fresh player and map state, and no scene name.
		/// </summary>
		private SaveGame GetSave(int id) {
			var text = chapters[id];
			if (text != null) {
				return SaveService.GetStrategy().FromString<SaveGame>(text.text);
			} else {
				return new SaveGame {
					playerX = SaveGame.Unset,
					playerY = SaveGame.Unset,
					playerFlip = 0,
					playerAnimation = 0,
					playerData = new PlayerState.PlayerData(),
					mapData = new GameStateHandler.MapData(),
					time = System.DateTime.UtcNow,
					sceneName = null,
					cameraZ = SaveGame.Unset,
					cameraOffset = Vector3.one * SaveGame.Unset
				};
			}

		}
	}
}
