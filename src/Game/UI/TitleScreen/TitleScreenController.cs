/*
 * Runs the title menu as a small state machine stored in PropsData. CurrentState chooses which
 * bound panel is shown. IsAnimating blocks button input and the GraphicRaycaster while a
 * transition runs. Most button handlers return early while animating, then tween the camera and
 * run a hide sequence, switch state, run an appear sequence, re-enable the camera Wiggle and clear
 * IsAnimating, in that order. Slot selection either applies an existing save or starts a new game
 * after the screen fades out.
 */
using DG.Tweening;
using MimeDex.EventSystem;
using MimeDex.Extensions;
using Game.Audio;
using Game.Effects.Cinemachine;
using Game.Effects.Text;
using Game.UI.Utils;
using Game.Utilities.View;
using InControl;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI.TitleScreen {
	public class TitleScreenController : MonoBehaviour {
		PropsData Data = new PropsData();
		
		[SerializeField]
		protected ViewComponentRef MainMenuRef;
		[SerializeField]
		protected ViewComponentRef SlotsRef;

		[Header("Scenes")]
		[SceneList]
		[SerializeField]
		protected string NewGameScene;

		[SceneList]
		[SerializeField]
		protected string VerticalSliceScene;

		[SceneList]
		[SerializeField]
		protected string PublicDemoScene;

		[SceneList]
		[SerializeField]
		protected string OptionsScene;

		[SceneList]
		[SerializeField]
		protected string MinigamesScene;

		[Header("Sequences")]
		[SerializeField]
		protected UnityEventSequence MenuAppearSequence;
		[SerializeField]
		protected UnityEventSequence MenuHideSequence;

		[SerializeField]
		protected UnityEventSequence SlotAppearSequence;
		[SerializeField]
		protected UnityEventSequence SlotHideSequence;

		[SerializeField]
		protected UnityEventSequence OptionsAppearSequence;
		[SerializeField]
		protected UnityEventSequence OptionsHideSequence;
		
		[SerializeField]
		protected UnityEventSequence MoreGamesAppearSequence;
		[SerializeField]
		protected UnityEventSequence MoreGamesHideSequence;


		private GraphicRaycaster graphicRaycaster;

		void Awake() {
			graphicRaycaster = GetComponent<GraphicRaycaster>();

			// Opening the title screen clears the current save file, resets player, game state and
			// teleport data, and tells SaveGame which scene starts a new game.
			SaveService.CurrentFile = null;
			Global<PlayerState>.Instance.Reset();
			Global<GameStateHandler>.Instance.Reset();
			TeleportManager.Reset();
			SaveGame.NewGameScene = NewGameScene;

			IsAnimating = true;
			CurrentState = MenuState.Default;
			// The main menu is shown only in the Default state; the slots view gets the whole Data
			// and filters the state itself.
			MainMenuRef.Bind(Data, props => CurrentState == MenuState.Default);
			SlotsRef.Bind(Data);
		}

		void OnDestroy() {
			MainMenuRef.Unbind(Data);
			SlotsRef.Unbind(Data);
			// LateUpdate mutes UI sounds while animating, so the mute is lifted when this object
			// goes away.
			global::Game.UI.Utils.UISound.NoSound = false;
		}

		void Start() {
			CursorHelper.Instance.Show();
			// IsAnimating stays true from Awake until the menu appear sequence finishes.
			TimedActionSequence.Start(this, MenuAppearSequence.Invoke(), () => { IsAnimating = false; });
		}

		void LateUpdate() {
			global::Game.UI.Utils.UISound.NoSound = IsAnimating;
		}

		private MenuState CurrentState {
			get { return Data.Get<MenuState>("CurrentState"); }
			set { Data.Set("CurrentState", value); }
		}

		private bool IsAnimating {
			get { return Data.Get<bool>("IsAnimating"); }
			set {
				Data.Set("IsAnimating", value);
				// Turning off the raycaster while animating stops pointer clicks from reaching the
				// menu during transitions.
				graphicRaycaster.enabled = !value;
			}
		}

		public void NewGameButtonPressed() {
			if (IsAnimating) {
				return;
			}

			// The camera offsets come in matching pairs: entering a screen moves z by +3 or -3 and
			// its back button moves by the opposite amount. For example, New Game +3 then Back -3
			// returns the camera to where it started.
			PrepareSceneTransition(new Vector3(0, 0, 3), Ease.InOutQuad);

			TimedActionSequence.Start(this,
				MenuHideSequence.Invoke(),
				() => { CurrentState = MenuState.NewGameSlot; },
				SlotAppearSequence.Invoke(),
				() => { Camera.main.GetComponent<Wiggle>().enabled = true; },
				() => { IsAnimating = false; }
			);
		}

		public void ContinueButtonPressed() {
			if (IsAnimating) {
				return;
			}
			// Switches straight to the load slots, with no sequence, camera move or IsAnimating
			// change.
			CurrentState = MenuState.LoadSlot;
		}

		public void BackToMenuButtonPressed() {
			if (IsAnimating) {
				return;
			}

			PrepareSceneTransition(new Vector3(0, 0, -3), Ease.InOutQuad);

			TimedActionSequence.Start(this,
				SlotHideSequence.Invoke(),
				() => CurrentState = MenuState.Default,
				MenuAppearSequence.Invoke(),
				() => Camera.main.GetComponent<Wiggle>().enabled = true,
				() => IsAnimating = false
			);
		}

		public void MinigamesButtonPressed() {
			if (IsAnimating) {
				return;
			}
		}

		public void OptionsButtonPressed() {
			if (IsAnimating) {
				return;
			}

			PrepareSceneTransition(new Vector3(0, 0, -3), Ease.InOutQuad);

			TimedActionSequence.Start(this,
				MenuHideSequence.Invoke(),
				() => CurrentState = MenuState.Options,
				OptionsAppearSequence.Invoke(),
				() => Camera.main.GetComponent<Wiggle>().enabled = true,
				() => IsAnimating = false
			);
		}

		public void OptionsBackButtonPressed() {
			if (IsAnimating) {
				return;
			}

			PrepareSceneTransition(new Vector3(0, 0, 3), Ease.InOutQuad);

			TimedActionSequence.Start(this,
				OptionsHideSequence.Invoke(),
				() => CurrentState = MenuState.Default,
				MenuAppearSequence.Invoke(),
				() => Camera.main.GetComponent<Wiggle>().enabled = true,
				() => IsAnimating = false
			);
		}

		public void MoreGamesButtonPressed() {
			if (IsAnimating) {
				return;
			}

			PrepareSceneTransition(new Vector3(0, 0, -3), Ease.InOutQuad);

			TimedActionSequence.Start(this,
				MenuHideSequence.Invoke(),
				() => CurrentState = MenuState.MoreGames,
				MoreGamesAppearSequence.Invoke(),
				() => Camera.main.GetComponent<Wiggle>().enabled = true,
				() => IsAnimating = false
			);
		}

		public void MoreGamesBackButtonPressed() {
			if (IsAnimating) {
				return;
			}

			PrepareSceneTransition(new Vector3(0, 0, 3), Ease.InOutQuad);

			TimedActionSequence.Start(this,
				MoreGamesHideSequence.Invoke(),
				() => CurrentState = MenuState.Default,
				MenuAppearSequence.Invoke(),
				() => Camera.main.GetComponent<Wiggle>().enabled = true,
				() => IsAnimating = false
			);
		}

		public void ExitButtonPressed() {
			if (IsAnimating) {
				return;
			}

			// IsAnimating is never cleared on this path: the music fades over 1 second, the menu
			// hides, the cover fades in over 0.5 seconds and then the application quits.
			GlobalBehaviour<AudioManager>.Instance.FadeOutMusic(1);
			PrepareSceneTransition(new Vector3(0, 0, -1), Ease.InOutCubic);

			TimedActionSequence.Start(this,
				MenuHideSequence.Invoke(),
				Singleton<Cover>.Instance.FadeIn(0.5f),
				CloseGame()
			);
		}

		public void OnSlotSelect(string slotName, SaveGame game) {
			if (IsAnimating) {
				return;
			}

			IsAnimating = true;
			IEnumerator sceneChange;
			// The saved game is applied only if the file exists and a save object was passed. For
			// example, a slot whose file failed to load was deleted and passes null, so it starts
			// a new game under that slot name. On the load branch, CurrentFile is set inside the
			// deferred callback, after the fade.
			if (SaveGame.Exists(slotName) && game != null) {
				sceneChange = SceneChange(() => {
					SaveService.CurrentFile = slotName;
					game.ApplySave(playerShow: true);
					return null;
				});
			} else {
				SaveService.CurrentFile = slotName;
				sceneChange = SceneChange(StartNewGame);
			}

			TimedActionSequence.Start(this,
				SlotHideSequence.Invoke(),
				sceneChange
			);
		}

		/// <summary>
		/// The vector is a relative offset reached over 2 seconds with the given ease. Setting
		/// IsAnimating here also disables the raycaster.
		/// </summary>
		private void PrepareSceneTransition(Vector3 vector3, Ease ease = Ease.InOutQuad) {
			IsAnimating = true;
			Camera.main.GetComponent<Wiggle>().enabled = false;
			Camera.main.transform.DOMove(vector3, 2).SetEase(ease).SetRelative();
		}

		private YieldInstruction StartNewGame() {
			return TeleportManager.LightTeleport(NewGameScene);
		}

		/// <summary>
		/// Fades the music, enters Teleporting, pushes the camera 5 units along z and waits 1
		/// second. It then waits for the 0.5-second cover fade and yields whatever onComplete
		/// returns; the load callback returns null, which waits one frame.
		/// </summary>
		private IEnumerator SceneChange(System.Func<YieldInstruction> onComplete) {
			GlobalBehaviour<AudioManager>.Instance.FadeOutMusic(1);
			CurrentState = MenuState.Teleporting;

			Camera.main.GetComponent<Wiggle>().enabled = false;
			Camera.main.transform.DOMove(new Vector3(0, 0, 5), 2).SetEase(Ease.InOutCubic).SetRelative();

			yield return new WaitForSeconds(1);
			yield return StartCoroutine(Singleton<Cover>.Instance.FadeIn(0.5f));
			yield return onComplete();
		}

		private IEnumerator CloseGame() {
			// Waits one frame before quitting.
			yield return null;
			Application.Quit();
		}
	}
}
