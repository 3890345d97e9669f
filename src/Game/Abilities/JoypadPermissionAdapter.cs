/*
 * Limits abilities by the current joypad state unless input is in mouse mode. Each listed ability
 * needs one specific state, and abilities that are not listed pass.
 */
using InControl;

using MimeDex.EventSystem;

namespace Game.Abilities
{
	public class JoypadPermissionAdapter : IPermissionAdapter
	{
		public bool Can(GameAbilities ability)
		{
            // Mouse mode returns early, so nothing below applies to mouse input.
            if (IControl.Mode == IControl.Modes.Mouse)
                return true;

            if (ability == GameAbilities.OpenGameMenu)
				return JoypadStateManager.Is(JoypadStates.Default);
			else if (ability == GameAbilities.StartSongSelect)
				return JoypadStateManager.Is(JoypadStates.Default);
			else if (ability == GameAbilities.CancelSongSelect)
				return JoypadStateManager.Is(JoypadStates.SongSelection);
			else if (ability == GameAbilities.OpenSongMenu)
				return JoypadStateManager.Is(JoypadStates.Default);
			else if (ability == GameAbilities.UnselectSong && (IControl.Mode == IControl.Modes.Joypad))
				return JoypadStateManager.Is(JoypadStates.SongSelection) || JoypadStateManager.Is(JoypadStates.Singing);
            else if (ability == GameAbilities.CombineItemsMode)
                return JoypadStateManager.Is(JoypadStates.ItemsSelection);

			return true;
		}
	}
}
