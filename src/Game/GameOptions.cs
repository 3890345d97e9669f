/*
 * Keeps one shared table of named boolean switches, all starting true. Each switch is read through
 * a static property that indexes the table with its own name.
 */
using System.Collections.Generic;

namespace Game
{
	/// <summary>
	/// This is a helper for getting options from a dictionary
	/// </summary>
	public static class GameOptions
	{
		/// <summary>
		/// Keys come from nameof, so they always match the property names. Code elsewhere can also
		/// index the table by string, and an unknown key throws KeyNotFoundException. Changing an
		/// entry changes what its property returns.
		/// </summary>
		public static readonly Dictionary<string, bool> Options = new Dictionary<string, bool>() {
			{ nameof(ResetItemsOnEventEnd), true },
			{ nameof(ClearSelectedSongCommand), true },
			{ nameof(AnimationOnNoteUnlock), true },
			{ nameof(StartSongsOnMapChange), true },
			{ nameof(AutoSave), true },
			{ nameof(CanOpenDiary), true },
			{ nameof(CanOpenItems), true },
			{ nameof(CanOpenSongs), true },
		};

		public static bool ResetItemsOnEventEnd => Options[nameof(ResetItemsOnEventEnd)];
		public static bool ClearSelectedSongCommand => Options[nameof(ClearSelectedSongCommand)];
		public static bool AnimationOnNoteUnlock => Options[nameof(AnimationOnNoteUnlock)];
		public static bool StartSongsOnMapChange => Options[nameof(StartSongsOnMapChange)];
		public static bool AutoSave => Options[nameof(AutoSave)];
		public static bool CanOpenDiary => Options[nameof(CanOpenDiary)];
		public static bool CanOpenItems => Options[nameof(CanOpenItems)];
		public static bool CanOpenSongs => Options[nameof(CanOpenSongs)];
	}
}
