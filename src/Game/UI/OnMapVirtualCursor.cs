/*
 * While enabled in joypad mode outside idling, shows the joypad cursor locked to "song"; disabling
 * hides it and unlocks.
 */
namespace Game.UI
{
	using MimeDex.Extensions;
	using UnityEngine;

	public class OnMapVirtualCursor : MonoBehaviour
	{
		private void OnEnable()
		{
			if (IControl.Mode != IControl.Modes.Joypad)
			{
				return;
			}

			if (GameStateHandler.IsIdling)
			{
				return;
			}

			ForceCursorActive();
		}

		private static void ForceCursorActive()
		{
			GlobalBehaviour<CursorHelper>.Instance.Reset();
			Global<JoypadStateManager>.Instance.ShowCursor();
			GlobalBehaviour<CursorHelper>.Instance.UnlockCursor();
			GlobalBehaviour<CursorHelper>.Instance.SetCursor("song");
			GlobalBehaviour<CursorHelper>.Instance.LockCursor("song");
		}

		private static void ResetCursor()
		{
			// Each step runs only when its global reports IsAwake, so OnDisable never calls an
			// instance that isn't awake.
			if (Global<JoypadStateManager>.IsAwake)
				Global<JoypadStateManager>.Instance.HideCursor();

			if (GlobalBehaviour<CursorHelper>.IsAwake)
				GlobalBehaviour<CursorHelper>.Instance.UnlockCursor();
		}

		private void OnDisable()
		{
			ResetCursor();
		}
	}
}
