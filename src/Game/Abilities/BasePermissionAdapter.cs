/*
 * Decides whether an ability is allowed from game state and option flags. The game menu is blocked
 * while idling, and unselecting a song, opening the song menu and opening the item menu follow
 * option flags. Every other ability is allowed.
 */
using MimeDex.EventSystem;
using Game.Utilities;

namespace Game.Abilities
{
	public class BasePermissionAdapter : IPermissionAdapter
	{
		public bool Can(GameAbilities ability)
		{
            if (ability == GameAbilities.OpenGameMenu && GameStateHandler.IsIdling)
                return false;
            else if (ability == GameAbilities.UnselectSong)
                return GameOptions.ClearSelectedSongCommand;
            else if (ability == GameAbilities.SelectSong)
                return true;
            else if (ability == GameAbilities.OpenSongMenu)
                return GameOptions.CanOpenDiary;
            else if (ability == GameAbilities.OpenItemMenu)
                return GameOptions.CanOpenItems;

			return true;
		}
	}
}
