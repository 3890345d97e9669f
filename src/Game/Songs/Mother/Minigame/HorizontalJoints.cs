/*
 * Horizontal joint slots: a PartialList for the grid built with arguments 0, 1.
 */
namespace Game.Songs.Mother.Minigame
{
	public class HorizontalJoints : PartialList
	{
		public HorizontalJoints(int width, int height) : base(width, height, 0, 1) { }
	}
}
