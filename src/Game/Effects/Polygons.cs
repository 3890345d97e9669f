/*
 * Enumerates polygon shapes for effects; Circle is its only member.
 */
namespace Game.Effects
{
    public enum Polygons
    {
        Circle
    }
}
