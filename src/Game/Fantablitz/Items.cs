/*
 * Four item kinds in the Fantablitz namespace; this is the type of ICard.Item.
 */
namespace Game.Fantablitz
{
    public enum Items
    {
        Mouse,
        Ghost,
        Sofa,
        Bottle
    }
}
