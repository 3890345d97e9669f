/*
 * Handles joypad interaction and turns itself on only while the input mode is Joypad. Each frame
 * outside idling, it moves the shared selection index with the next and previous buttons. On
 * Submit it starts either the cursor-selected character, which needs the Active joypad state, or
 * the nearby interactible, which needs the Idle state. Starting sets the joypad state to
 * MovingToEvent, walks the player to the event's talk position, starts the event on success and
 * returns the state to Idle.
 */
using System.Collections;
using UnityEngine;
using MimeDex.EventSystem;
using MimeDex.Extensions;
using Game.UI;

namespace Game.Player
{
	[RequireComponent(typeof(PlayerController))]
	public class PlayerJoypadInteractions : MonoBehaviour
	{
		private PlayerController player;

		private void Start()
		{
			IControl.OnInputChanged += OnInputChanged;
			// Called once right away so that enabled matches the current mode before any change
			// event arrives.
			OnInputChanged();

			player = GetComponent<PlayerController>();
		}

		private void OnDestroy()
		{
			IControl.OnInputChanged -= OnInputChanged;
		}

		private void OnInputChanged()
		{
			enabled = IControl.Mode == IControl.Modes.Joypad;
		}

		private void Update()
		{
			if (GameStateHandler.IsIdling)
				return;

			UpdateCurrentInteractible();
			UpdateEventStart();
		}

		private void UpdateCurrentInteractible()
		{
			if (IControl.Actions.NextInteractible.WasPressed)
			{
				++Global<JoypadStateManager>.Instance.currentIndex;
			}
			else if (IControl.Actions.PreviousInteractible.WasPressed)
			{
				--Global<JoypadStateManager>.Instance.currentIndex;
			}
		}

		private void UpdateEventStart()
		{
			if (IControl.Actions.Submit.WasPressed == false)
				return;

			// Interactible is selected
			if (Global<JoypadStateManager>.Instance.IsCursorVisible)
			{
				if (Global<JoypadStateManager>.Instance.State != JoypadStates.Active)
					return;

				CharacterInterface xmlEvent = SelectedCharacter.current;

				// The selection must exist, have interactive activation and accept the given
				// condition string; otherwise Submit is ignored.
				if (xmlEvent == null || !xmlEvent.HasInteractiveActivation() || !xmlEvent.AcceptsCondition("V[2]=="))
					return;

				Global<JoypadStateManager>.Instance.HideCursor();

				GlobalBehaviour<CursorHelper>.Instance.Reset();
				GlobalBehaviour<CursorHelper>.Instance.Hide();

				StartCoroutine(MoveAndStartEvent(xmlEvent));
			}
			// Player is next to interactible
			else
			{
				if (Global<JoypadStateManager>.Instance.State != JoypadStates.Idle)
					return;

				// The cast gives null when the nearby object is not an XMLInterpreter.
				// Non-interactible events and events flagged "auto" or "contact" are also skipped.
				XMLInterpreter xmlEvent = Global<JoypadStateManager>.Instance.current as XMLInterpreter;

				// Nothing nearby
				if (xmlEvent == null || !xmlEvent.Interactible || xmlEvent.HasFlag("auto") || xmlEvent.HasFlag("contact"))
					return;

				StartCoroutine(MoveAndStartEvent(xmlEvent));
			}
		}

		private IEnumerator MoveAndStartEvent(CharacterInterface xmlEvent)
		{
			Global<JoypadStateManager>.Instance.State = JoypadStates.MovingToEvent;

			yield return StartCoroutine(MoveToEvent(xmlEvent, delegate (bool success)
			{
				// The event runs as a coroutine on its own object. The joypad state goes back to
				// Idle whether or not the walk succeeded.
				if (success)
					xmlEvent.StartCoroutine(xmlEvent.StartEvent());

				Global<JoypadStateManager>.Instance.State = JoypadStates.Idle;
			}));
		}

		private IEnumerator MoveToEvent(CharacterInterface xmlEvent, System.Action<bool> onSuccess)
		{
			// When the player is locked, or the event is flagged "distance", it reports success
			// without walking.
			if (Global<PlayerState>.Instance.Locked)
			{
				onSuccess(true);
				yield break;
			}

			if (xmlEvent.HasFlag("distance"))
			{
				onSuccess(true);
				yield break;
			}

			// The event needs a TalkPositionInterface in its children, because its Destination is
			// the walk target.
			TalkPositionInterface talkPosition = xmlEvent.gameObject.GetComponentInChildren<TalkPositionInterface>();

			Vector2 position = (Vector2)talkPosition.Destination;
			PlayerController.Movement movement = new PlayerController.Movement(position);

			StartCoroutine(player.RunMovement(movement));

			bool success = true;
			// If the game leaves Idle during the walk, it stops the movement, waits one frame and
			// reports failure.
			while (movement.IsRunning)
			{
				if (!GameStateHandler.Is(GAMESTATES.Idle))
				{
					success = false;
					movement.Stop();

					yield return 0;
					break;
				}

				yield return 0;
			}

			onSuccess(success);
		}
	}
}
