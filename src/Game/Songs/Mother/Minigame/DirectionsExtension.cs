/*
 * Tests whether a grid offset points in a direction, with y growing downward, so South is (0, 1)
 * and North is (0, -1); None and any other value never match.
 */
namespace Game.Songs.Mother.Minigame
{
	using MimeDex.EventSystem;
	using Game.Utilities;

	public static class DirectionsExtension
	{
		public static bool MatchesCoordinates(this Directions direction, int x, int y) {
			switch (direction) {
				case Directions.SouthWest: // 1
					return x == -1 && y == 1;
				case Directions.South: // 2
					return x == 0 && y == 1;
				case Directions.SouthEast: // 3
					return x == 1 && y == 1;
				case Directions.East: // 6
					return x == 1 && y == 0;
				case Directions.NorthEast: // 9
					return x == 1 && y == -1;
				case Directions.North: // 8
					return x == 0 && y == -1;
				case Directions.NorthWest: // 7
					return x == -1 && y == -1;
				case Directions.West: // 4
					return x == -1 && y == 0;
				default:
					return false;
			}
		}
	}
}
