/*
 * Runs the pause menu: Show checks its guards, switches the game to MENU state and starts
 * ShowRoutine, which plays the open sequence and then waits until the menu key, the joypad Cancel
 * key or Continue asks it to close. The wait cannot end while the options screen is open, because
 * isOptions is set by OpenOptions and cleared only by the callback in CloseOptions. ToTitles
 * leaves for the title scene instead, behind a fade.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

using MimeDex.Extensions;
using MimeDex.EventSystem;

using Game.Utilities;
using Game.UI.Dialog;
using Game.Audio;

namespace Game.UI
{
		public class GameMenu : Singleton<GameMenu>
		{
				[SerializeField] protected AudioInfo OpenSound;
				[SerializeField] protected UnityEventSequence OnShow;
				[SerializeField] protected UnityEventSequence OnHide;
				[SerializeField] protected BooleanUnityEvent ActivateInterface;
				[SerializeField] protected UnityEventSequence OpenOptionsSequence;
				[SerializeField] protected UnityEventSequence CloseOptionsSequence;

				private bool closeRequest = false;
				private bool isOptions;

				/// <summary>
				/// Does nothing unless auto-save is on, the game is not idling and the joypad
				/// manager reports mouse and keyboard.
				/// </summary>
				public void Show()
				{
					if (!GameOptions.AutoSave) return;
					if (GameStateHandler.IsIdling) return;
					if (Global<JoypadStateManager>.Instance.State != JoypadStates.MOUSE_AND_KEYBOARD) return;
					GameEventBus.DispatchEvent(GameEventBus.EventNames.GAME_MENU_ACTIVATE);
					GameStateUtils.ClearSelectionAndCursor();
					Global<GameStateHandler>.Instance.State = GAMESTATES.MENU;
					StartCoroutine(ShowRoutine());
				}
				
				public void Continue()
				{
					closeRequest = true;
				}

				public void OpenOptions()
				{
					isOptions = true;
					ActivateInterface.Invoke(false);
					StartCoroutine(OpenOptionsSequence.Invoke());
				}

				public void CloseOptions()
				{
					// The callback clears isOptions and re-enables the interface, and until it
					// runs ShowRoutine cannot finish.
					TimedActionSequence.Start(this,
						CloseOptionsSequence.Invoke(),
						new Action(() => 
						{
						  isOptions = false;
						  ActivateInterface.Invoke(true);
						})
					);
				}

				public void ToTitles()
				{
					// Input is switched off first so nothing is pressed during the 0.5 s fade.
					ActivateInterface.Invoke(false);
					TimedActionSequence.Start(this, 
						Singleton<Cover>.Instance.FadeIn(0.5f),
						new Action(() => 
						{
							if (GameOptions.AutoSave) SaveSyncManager.Save();
							GlobalBehaviour<Game.Audio.AudioManager>.Instance.Kill(true);
							UILoader.DestroyAllImmediate();
							SceneManager.LoadScene("TitleScreen");
						})
					);
				}

				IEnumerator ShowRoutine()
				{
					OpenSound.Play();

					// Cleared here so that a Continue call made before this menu opened does not
					// close it at once.
					closeRequest = false;
					yield return StartCoroutine(OnShow.Invoke());
					
					GameEventBus.DispatchEvent(GameEventBus.EventNames.GAME_MENU_SHOW);
					yield return new WaitUntil(()=> !isOptions && (IsMenuButtonDown || IsCloseMenuButtonDown || closeRequest));
					
					GameEventBus.DispatchEvent(GameEventBus.EventNames.GAME_MENU_UNSHOW);
					
					yield return StartCoroutine(OnHide.Invoke());
					// Waits one more frame before reporting deactivation and returning the game to
					// IDLE.
					yield return 0;
					
					GameEventBus.DispatchEvent(GameEventBus.EventNames.GAME_MENU_DEACTIVATE);

					Global<GameStateHandler>.Instance.State = GAMESTATES.IDLE;
				}

				void Update()
				{
					if (GameStateHandler.IsIdling) return;
					if (IsMenuButtonDown) Show();
				}


				#region JOYPAD

				bool IsMenuButtonDown
				{
						get
						{
								// Escape works in mouse and keyboard mode; in any other mode the
								// Start action is used.
								if (IControl.Mode == IControl.Modes.MOUSE_AND_KEYBOARD) return Input.GetKeyDown(KeyCode.Escape);
								return IControl.Actions.Start.WasPressed;
						}
				}


				/// <summary>
				/// Cancel closes the menu only in joypad mode.
				/// </summary>
				bool IsCloseMenuButtonDown => IControl.Mode == IControl.Modes.JOYPAD && IControl.Actions.Cancel.WasPressed;

				#endregion
				
		}
}
