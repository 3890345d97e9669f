// Stand-in for InControl's enums (an input device library, not rebuilt): controls, keys, mouse inputs, binding and device kinds.
namespace InControl
{
    /// <summary>A control of a device; the directions come first, the buttons from LeftStickButton on, the command buttons from Back on.</summary>
    public enum InputControlType
    {
        None,
        LeftStickUp,
        LeftStickDown,
        LeftStickLeft,
        LeftStickRight,
        RightStickUp,
        RightStickDown,
        RightStickLeft,
        RightStickRight,
        DPadUp,
        DPadDown,
        DPadLeft,
        DPadRight,
        LeftStickButton,
        RightStickButton,
        LeftTrigger,
        RightTrigger,
        LeftBumper,
        RightBumper,
        Action1,
        Action2,
        Action3,
        Action4,
        Back,
        Start,
        Select,
        System,
        Options,
        Pause,
        Menu,
        Command
    }

    /// <summary>A keyboard key.</summary>
    public enum Key
    {
        None,
        Shift,
        Alt,
        Command,
        Control,
        LeftShift,
        LeftAlt,
        LeftControl,
        RightShift,
        RightAlt,
        RightControl,
        Escape,
        F1,
        F2,
        F3,
        F4,
        F5,
        F6,
        F7,
        F8,
        F9,
        F10,
        F11,
        F12,
        Key0,
        Key1,
        Key2,
        Key3,
        Key4,
        Key5,
        Key6,
        Key7,
        Key8,
        Key9,
        A,
        B,
        C,
        D,
        E,
        F,
        G,
        H,
        I,
        J,
        K,
        L,
        M,
        N,
        O,
        P,
        Q,
        R,
        S,
        T,
        U,
        V,
        W,
        X,
        Y,
        Z,
        Backquote,
        Minus,
        Equals,
        Backspace,
        Tab,
        LeftBracket,
        RightBracket,
        Backslash,
        Semicolon,
        Quote,
        Return,
        Comma,
        Period,
        Slash,
        Space,
        Insert,
        Delete,
        Home,
        End,
        PageUp,
        PageDown,
        LeftArrow,
        RightArrow,
        UpArrow,
        DownArrow,
        PadEnter
    }

    /// <summary>A mouse button, direction or wheel.</summary>
    public enum Mouse
    {
        None,
        LeftButton,
        RightButton,
        MiddleButton,
        NegativeX,
        PositiveX,
        NegativeY,
        PositiveY,
        PositiveScrollWheel,
        NegativeScrollWheel
    }

    /// <summary>The kind of a binding.</summary>
    public enum BindingSourceType
    {
        None,
        DeviceBindingSource,
        KeyBindingSource,
        MouseBindingSource
    }

    /// <summary>The kind of a device.</summary>
    public enum InputDeviceClass
    {
        Unknown,
        Controller,
        Keyboard,
        Mouse
    }

    /// <summary>The make of a controller.</summary>
    public enum InputDeviceStyle
    {
        Unknown,
        Xbox360,
        XboxOne,
        PlayStation4,
        NintendoSwitch,
        Steam
    }
}
