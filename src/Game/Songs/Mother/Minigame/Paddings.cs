/*
 * Serializable set of four edge paddings with summed vertical and horizontal sizes, a scaling
 * operator and a uniform factory.
 */
using System;

namespace Game.Songs.Mother.Minigame
{
    [Serializable]
    public struct Paddings
    {
        public float Top;
        public float Bottom;

        public float Left;
        public float Right;

        public float Vertical => Top + Bottom;

        public float Horizontal => Left + Right;

        public static Paddings operator *(Paddings padding, float value)
        {
            // Scales every side; e.g. Top 2 and Bottom 3 times 2 gives Vertical 10.
            return new Paddings
            {
                Top = padding.Top * value,
                Bottom = padding.Bottom * value,
                Right = padding.Right * value,
                Left = padding.Left * value,
            };
        }

        public static Paddings All(float value)
        {
            // All(4) sets each side to 4, so Horizontal and Vertical are both 8.
            return new Paddings
            {
                Top = value,
                Bottom = value,
                Right = value,
                Left = value,
            };
        }
    }
}
