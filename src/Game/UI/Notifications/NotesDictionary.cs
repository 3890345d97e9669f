/*
 * Serializable map from string keys to localized strings, editable in the inspector.
 */
using Unity.CustomSerialization;

namespace Game.UI.Notifications
{
	[System.Serializable]
	public class NotesDictionary : SerializableDictionary<string, I2.Loc.LocalizedString> { }
}
