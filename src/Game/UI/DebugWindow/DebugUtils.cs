/*
 * Debug shortcut for the input mode: holding Left Alt and pressing J switches the control mode,
 * and the method returns true only on the frame the switch happened, so the caller can react to
 * it.
 */
using UnityEngine;
using MimeDex.Extensions;
using MimeDex.SaveStorage;
using UniRx;
using static SaveSyncManager;
using Game.Audio;
using Game.Abilities;
using Game.Utilities.StateX;

namespace Game.UI.DebugWindow
{
    public static class DebugUtils
    {
        public static bool UpdateJoypadDebugging()
        {
            if (Input.GetKey(KeyCode.LeftAlt) && Input.GetKeyDown(KeyCode.J))
            {
                // A mode of ALLOWED becomes FORCED. Any other mode, FORCED included, becomes
                // ALLOWED.
                IControl.SetMode(IControl.Mode == IControl.Modes.ALLOWED ? IControl.Modes.FORCED : IControl.Modes.ALLOWED);
                return true;
            }
            return false;
        }
    }
}
