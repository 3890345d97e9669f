/*
 * Two helpers on MovementDirection. Reverse maps each direction to its opposite. GetOrientation
 * groups Up and Down as Vertical and Left and Right as Horizontal. Any other value, such as None,
 * maps to None in both methods.
 */
using UnityEngine;

namespace Game.Songs.Children
{
    public static class MovementDirectionExtensions
    {
        public static MovementDirection Reverse(this MovementDirection direction)
        {
            switch (direction)
            {
                case MovementDirection.Down: return MovementDirection.Up;
                case MovementDirection.Up: return MovementDirection.Down;
                case MovementDirection.Left: return MovementDirection.Right;
                case MovementDirection.Right: return MovementDirection.Left;
            }
            // Reached for None or any value not handled by the switch above.
            return MovementDirection.None;
        }
        public static ButtonOrientation GetOrientation(this MovementDirection direction)
        {
            if (direction == MovementDirection.Up || direction == MovementDirection.Down) return ButtonOrientation.Vertical;
            if (direction == MovementDirection.Left || direction == MovementDirection.Right) return ButtonOrientation.Horizontal;
            return ButtonOrientation.None;
        }
    }
}
