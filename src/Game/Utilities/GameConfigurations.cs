using System;

namespace Game.Utilities
{
    /// <summary>
    /// Flags enum; Touch's value equals Mouse OR Joypad, so a flag test for either matches Touch.
    /// </summary>
    [Flags]
    public enum GameConfigurations
    {
        Mouse = 0x1,
        Joypad = 0x2,
        Touch = 0x3,
    }
}
