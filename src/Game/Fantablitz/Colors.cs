/*
 * Five colour values in the Fantablitz namespace; this is the type of ICard.Color.
 */
namespace Game.Fantablitz
{
    public enum Colors
    {
        Red,
        Green,
        Blue,
        White,
        Gray
    }
}
