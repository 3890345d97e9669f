using System;

/// <summary>A touch swipe read from the screen, with its thresholds.</summary>
public class TouchGesture
{
    /// <summary>The thresholds a swipe must pass.</summary>
    [Serializable]
    public class GestureSettings
    {
    }
}
