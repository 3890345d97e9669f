namespace MimeDex.EventSystem
{
    /// <summary>A facing, numbered as on a numeric keypad (8 north, 2 south); Left and Right are West and East.</summary>
    public enum Directions
    {
        Undefined = 0,
        SouthWest = 1,
        South = 2,
        SouthEast = 3,
        West = 4,
        East = 6,
        NorthWest = 7,
        North = 8,
        NorthEast = 9,
        Left = West,
        Right = East
    }
}
