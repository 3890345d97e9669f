/*
 * Lets a component expose a read-write opacity value as a float.
 */
namespace Game.Gameplay
{
    public interface IAlphaBlendable : IComponent
    {
        float Alpha { get; set; }
    }
}
