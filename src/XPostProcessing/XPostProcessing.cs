/*
 * Direction options and interval modes; DirectionEX adds a combined horizontal and vertical value.
 */
namespace XPostProcessing
{
    public enum Direction { Horizontal, Vertical }
    public enum DirectionEX { Horizontal, Vertical, Horizontal_Vertical }
    public enum IntervalType { Infinite, Periodic, Random }
}
