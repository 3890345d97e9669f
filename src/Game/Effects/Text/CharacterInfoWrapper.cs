/*
 * Holds a TMP character record as a class so list slots may be null.
 */
using TMPro;

namespace Game.Effects.Text
{
	public sealed class CharacterInfoWrapper
	{
		public TMP_CharacterInfo Character;
		public CharacterInfoWrapper(TMP_CharacterInfo character)
		{
			Character = character;
		}
	}
}
