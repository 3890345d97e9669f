/// <summary>
/// Swipe directions; None is 0, so it is the enum's default value.
/// </summary>
public enum Swipe
{
    None,
    Up,
    Down,
    Left,
    Right
}
