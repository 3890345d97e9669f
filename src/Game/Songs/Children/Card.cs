/*
 * Defines an animated card asset that picks a sprite from elapsed time, and a serializable Combo
 * that pairs two cards with a result card and a Scene.
 */
using System;
using MimeDex.Extensions;
using UnityEngine;

namespace Game.Songs.Children
{
	[CreateAssetMenu(fileName = "Card", menuName = "CoS/Children Song/Card")]
	public class Card : ScriptableObject, IAnimable
	{
		public float FrameInterval = 0.1f;
		public Sprite[] Sprites;

		public Sprite GetFrame(float time)
		{
			// With no sprites there is no frame to show, so null is returned.
			if (Sprites.Length == 0) return null;
			// The frame number grows with time. For example, time 0.35 with an interval of 0.1
			// gives 3, which DivMod then maps against the sprite count.
			var index = (int)(time / FrameInterval);
			return Sprites[index.DivMod(Sprites.Length)];
		}
	}

    [System.Serializable]
    public class Combo
    {
        public Card First;
        public Card Second;
        public Card Result;
        public Scene Scene;
    }
}
