/*
 * Clears the current item and song by evaluating assignment expressions through the condition
 * parser, then resets the global cursor helper.
 */
using MimeDex.EventSystem;
using MimeDex.Extensions;
using Game.UI;

namespace Game.Utilities
{
	public static class GameStateUtils
	{
		public static void ClearSelectionAndCursor()
		{
			ConditionParser.Parse("CurrentItem=0", false).Evaluate();
			ConditionParser.Parse("CurrentSong=0", false).Evaluate();
			GlobalBehaviour<CursorHelper>.Instance.Reset();
		}
	}
}
