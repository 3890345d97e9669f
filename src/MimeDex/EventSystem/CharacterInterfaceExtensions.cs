/*
 * Builds condition strings from two constants and asks a character's AcceptsCondition about them,
 * combining the answers with the held item or with the value of the song constant.
 */
using UnityEngine;
using MimeDex.Extensions;

namespace MimeDex.EventSystem
{
    public static class CharacterInterfaceExtensions {
        public const string CONDITION_ITEM_MATCHES = "V[1]";
        public const string CONDITION_SONG_MATCHES = "V[2]";

        public static bool AcceptsSong(this CharacterInterface character)
        {
            return character.AcceptsCondition($"{CONDITION_SONG_MATCHES}==");
        }
        public static bool AcceptsSong(this CharacterInterface character, int songID)
        {
            return character.AcceptsCondition($"{CONDITION_SONG_MATCHES}=={songID}");
        }
		public static bool HasItemNotHandled(this CharacterInterface character)
		{
			var item = Global<GameStateHandler>.Instance.GetItem();
			// True only when an item is held (value above 0) and the character does not accept the
			// item condition.
			return item > 0 && !character.AcceptsCondition($"{CONDITION_ITEM_MATCHES}");
		}
		public static bool HasSongNotHandled(this CharacterInterface character)
		{
			var song = ConditionParser.Parse(CONDITION_SONG_MATCHES, false).Evaluate();
			return song > 0 && !character.AcceptsCondition($"{CONDITION_SONG_MATCHES}");
		}
        public static bool IsCurrentPageWithItem(this CharacterInterface character)
        {
            var item = Global<GameStateHandler>.Instance.GetItem();
            // Unlike the check above, this also passes for item 0: it is true whenever the item is
            // not negative and the character accepts the item condition.
            return item >= 0 && character.AcceptsCondition($"{CONDITION_ITEM_MATCHES}");
        }
	}
}
