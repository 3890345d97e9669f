/*
 * Vertical joint slots: a PartialList for the grid built with arguments 1, 0.
 */
namespace Game.Songs.Mother.Minigame
{
	public class VerticalJoints : PartialList
	{
		public VerticalJoints(int width, int height) : base(width, height, 1, 0) { }
	}
}
