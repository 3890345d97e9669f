using System;

namespace Game.Utilities
{
    /// <summary>
    /// Flags enum: one bit per configuration, so a component can be enabled in several.
    /// </summary>
    [Flags]
    public enum GameConfigurations
    {
        Mouse = 0x1,
        Joypad = 0x2,
        Touch = 0x4,
    }
}
