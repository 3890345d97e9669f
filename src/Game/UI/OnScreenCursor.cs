/*
 * Describes a cursor: its sprite, its hotspot offset, and whether that offset is a fraction of the
 * drawn size or in pixels. Setters are private, so values never change after construction.
 */
using UnityEngine;

namespace Game.UI
{
	public sealed class OnScreenCursor
	{
		public Sprite Texture { get; private set; }
		public Vector2 Offset { get; private set; }
		public bool IsOffsetPercent { get; private set; }

		public OnScreenCursor(Sprite texture, Vector2 offset, bool isOffsetPercent = false)
		{
			Texture = texture;
			Offset = offset;
			IsOffsetPercent = isOffsetPercent;
		}

		/// <summary>
		/// The (0.5, -0.5) fractional offset centres the image on the cursor point.
		/// </summary>
		public OnScreenCursor(Sprite texture)
		{
			Texture = texture;
			Offset = new Vector2(0.5f, -0.5f);
			IsOffsetPercent = true;
		}
	}
}
