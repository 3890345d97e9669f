/*
 * Serializable UnityEvent carrying a string and a SaveGame, so Inspector can wire listeners.
 */
using System;
using UnityEngine.Events;

namespace Game.UI.TitleScreen
{
	[Serializable]
	public class LoadEvent : UnityEvent<string, SaveGame> {
	}
}
