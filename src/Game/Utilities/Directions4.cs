/*
 * The four compass directions, clockwise from North at zero.
 */
namespace Game.Utilities
{
    public enum Directions4
    {
        North,
        East,
        South,
        West
    }
}
