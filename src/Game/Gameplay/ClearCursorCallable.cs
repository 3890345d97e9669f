/*
 * An event-callable coroutine resets and hides the shared cursor helper, also hides the joypad
 * cursor in joypad mode, and finishes after one frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Game;
using Game.UI;
using Game.Gameplay;
using MimeDex.EventSystem;
using MimeDex.Extensions;

namespace Game.Gameplay
{
    public class ClearCursorCallable : MonoBehaviour, IEventCallable
    {
        [EventCallable(null)]
        public IEnumerator ResetCursor()
        {
            GlobalBehaviour<CursorHelper>.Instance.Reset();
            GlobalBehaviour<CursorHelper>.Instance.Hide();

            // reset interactable object cursor if in joypad mode
            if (IControl.Mode == IControl.Modes.Joypad) {
                Global<JoypadStateManager>.Instance.HideCursor();
            }

            yield return null;
        }
    }
}
