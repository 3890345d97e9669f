/*
 * Extension methods on Directions4 turn a direction into a one-cell grid step, give its opposite,
 * and rotate it by whole quarter turns.
 */
using UnityEngine;
using Game.Utilities;

public static class DirectionsExtensions {

	public static Vector2Int ToVector2(this Directions4 direction)
	{
		switch (direction)
		{
			case Directions4.East: return new Vector2Int(1, 0);
			case Directions4.West: return new Vector2Int(-1, 0);
			case Directions4.North: return new Vector2Int(0, -1);
			case Directions4.South: return new Vector2Int(0, 1);
		}
		// North is y -1 and South is y +1, so y grows southward; a value outside the four cases
		// gives (0,0).
		return default(Vector2Int);
	}

	public static Directions4 Mirror(this Directions4 direction)
	{
		switch (direction)
		{
			case Directions4.East: return Directions4.West;
			case Directions4.West: return Directions4.East;
			case Directions4.North: return Directions4.South;
			case Directions4.South: return Directions4.North;
		}
		return direction;
	}

	public static Directions4 GetRotated(this Directions4 direction, float angle)
	{
		var num = (int)(angle.DivMod(360) / 90f);
		return (Directions4)((int)direction - num).DivMod(4);
	}
}
