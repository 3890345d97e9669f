/// <summary>
/// Three spline walker modes, Once, Loop and PingPong, with no logic attached.
/// </summary>
public enum SplineWalkerMode
{
    Once,
    Loop,
    PingPong
}
