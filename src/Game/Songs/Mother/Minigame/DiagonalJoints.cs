/*
 * Diagonal joint slots: a PartialList for the grid built with arguments 1, 1.
 */
namespace Game.Songs.Mother.Minigame
{
	public class DiagonalJoints : PartialList
	{
		public DiagonalJoints(int width, int height) : base(width, height, 1, 1) { }
	}
}
