/*
 * Makes a map character reachable by the joypad's virtual cursor: it is an attraction point while
 * the trigger has interactive activation, and its parent event is registered with
 * JoypadStateManager while the cursor overlaps it. Input changes, parent refreshes and joypad
 * state changes all rerun the registration; OnDisable undoes it.
 */
namespace Game.UI
{
	using MimeDex.EventSystem;
	using MimeDex.Extensions;
	using Game.Utilities;
	using UniRx;
	using UnityEngine;

	[RequireComponent(typeof(CharacterMouseTrigger))]
	public class OnMapInterpreterAttractive : MonoBehaviour
	{
		private CharacterMouseTrigger trigger;
		public bool IsMouseOver { get; private set; }

		private void Awake()
		{
			trigger = GetComponent<CharacterMouseTrigger>();
			// Subscribed in Awake, not OnEnable, so input changes rerun registration even while
			// disabled.
			IControl.OnInputChanged += this.UpdateRegistration;
		}

		private void OnDestroy()
		{
			IControl.OnInputChanged -= this.UpdateRegistration;
		}

		private void OnEnable()
		{
			this.UpdateRegistration();

			trigger.SongAttractionPointDisabled = true;
			trigger.Parent.OnRefresh += this.UpdateRegistration;

			JoypadStateManager.StateChanged += this.UpdateAttraction;
		}

		private void OnDisable()
		{
			IControl.Actions.UnregisterAttractionPoint(this.transform);

			JoypadStateManager.StateChanged -= this.UpdateAttraction;

			if (trigger != null && trigger.Parent != null)
			{
				// It's possible for the OnDisable to be triggered before the MapEvent,
				// making this invoke null, because only CharacterInterfaceExtensions
				// can correctly safe-guard its invokation.
				Global<JoypadStateManager>.Instance.Unregister(trigger.Parent);
				trigger.Parent.OnRefresh -= this.UpdateRegistration;
			}
		}

		private void Update()
		{
			if (IControl.Mode != IControl.Modes.Joypad) return;
			if (GameStateHandler.IsIdling) return;
			if (Global<JoypadStateManager>.Instance.State != JoypadStates.FREE) return;

			this.IsMouseOver = CursorUtils.IsOverlapping(this.gameObject);

			if (this.IsMouseOver)
			{
				// Registration repeats every overlapping frame and is dropped as soon as the
				// cursor leaves.
				Global<JoypadStateManager>.Instance.Register(this.trigger.Parent);

				if (IControl.GetPrimaryButtonDown())
				{
					StartCoroutine(trigger.StartEvent());
				}
			}
			else
			{
				Global<JoypadStateManager>.Instance.Unregister(this.trigger.Parent);
			}
		}

		private void UpdateRegistration()
		{
			if (IControl.Mode != IControl.Modes.Joypad)
			{
				return;
			}

			// Without interactive activation the object stops attracting the cursor and its event
			// is deselected too.
			if (trigger.HasInteractiveActivation())
			{
				IControl.Actions.RegisterAttractionPoint(this.transform, trigger.VirtualCursorPosition);
			}
			else
			{
				IControl.Actions.UnregisterAttractionPoint(this.transform);
				Global<JoypadStateManager>.Instance.Unregister(this.trigger.Parent);
			}
		}

		private void UpdateAttraction(JoypadStates current, JoypadStates previous)
		{
			if (current == JoypadStates.SONG)
			{
				Global<JoypadStateManager>.Instance.Unregister(this.trigger.Parent);

				// Entering SONG deselects the event now and, one frame later, removes the
				// attraction point unless the trigger accepts a song; TakeUntilDisable cancels
				// that check if disabled in between.
				Observable.NextFrame().TakeUntilDisable(this).Subscribe(i =>
				{
					if (!this.trigger.AcceptsSong())
					{
						IControl.Actions.UnregisterAttractionPoint(transform);
					}
				});
			}
			else
			{
				UpdateRegistration();
			}
		}
	}
}
