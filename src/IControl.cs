using System;
using System.Collections;
using Game.Interaction;
using InControl;
using UnityEngine;

/// <summary>
/// The game's input: the mode (mouse and keyboard, or a joypad) set by the last device used, the buttons, the cursor (the
/// mouse, or the joypad's virtual cursor) and the joypad's actions. The input handler can be swapped (real devices or a replay).
/// </summary>
public static class IControl
{
    /// <summary>The input modes; the other spellings callers use are aliases.</summary>
    public enum Modes
    {
        /// <summary>Mouse and keyboard.</summary>
        Mouse = 0,
        mouse = Mouse,
        MouseOnly = Mouse,
        Keyboard = Mouse,
        KeyboardMouse = Mouse,
        MouseKeyboard = Mouse,
        MOUSE_AND_KEYBOARD = Mouse,
        FreePlay = Mouse,
        ALLOWED = Mouse,

        /// <summary>A joypad (an InControl device).</summary>
        Joypad = 1,
        joypad = Joypad,
        JOYPAD = Joypad,
        GamePad = Joypad,
        Controller = Joypad,
        Stick = Joypad,
        Buttons = Joypad,
        InControl = Joypad,
        Playing = Joypad,
        FORCED = Joypad
    }

    static BaseIControlAdapter handler;
    static GamePlayerActions actions;
    static Modes mode;
    static GameObject updater;
    static int frame = -1;
    static Vector3 lastMouse;

    static Action inputChanged;

    /// <summary>Raised when the mode changes (a listener also starts the input's updates).</summary>
    public static event Action OnInputChanged
    {
        add
        {
            Refresh();
            inputChanged += value;
        }
        remove => inputChanged -= value;
    }

    public static Modes Mode
    {
        get
        {
            Refresh();
            return mode;
        }
    }

    public static GamePlayerActions Actions
    {
        get
        {
            Refresh();
            return actions;
        }
    }

    /// <summary>True while an InControl device is attached.</summary>
    public static bool HasJoypad => InputManager.Devices.Count > 0;

    /// <summary>In screen pixels: the mouse, or the joypad's virtual cursor.</summary>
    public static Vector3 cursorPosition
    {
        get
        {
            Refresh();
            return mode == Modes.Joypad ? actions.CursorController.Position : handler.MousePosition;
        }
    }

    public static Vector3 cursorWorldPoint => GetCursorWorldPoint(Camera.main);

    public static Vector3 GetCursorWorldPoint(Camera camera) => camera.ScreenToWorldPoint(cursorPosition);

    public static void SetMode(Modes value)
    {
        Refresh();
        Apply(value);
    }

    /// <summary>Reads the input from this handler from now on (null: the real devices).</summary>
    public static void SetInputHandler(BaseIControlAdapter adapter)
    {
        Refresh();
        handler = adapter ?? new BaseIControlAdapter();
    }

    public static bool GetMouseButton(int button)
    {
        Refresh();
        return handler.GetMouseButton(button);
    }

    public static bool GetMouseButtonDown(int button)
    {
        Refresh();
        return handler.GetMouseButtonDown(button);
    }

    public static bool GetMouseButtonUp(int button)
    {
        Refresh();
        return handler.GetMouseButtonUp(button);
    }

    /// <summary>The left mouse button or Submit went down this frame.</summary>
    public static bool GetPrimaryButtonDown() => GetMouseButtonDown(0) || handler.GetButtonDown("Submit");

    public static bool GetPrimaryButton() => GetMouseButton(0) || handler.GetButton("Submit");

    public static bool GetCancelButtonDown() => GetMouseButtonDown(1) || handler.GetButtonDown("Cancel");

    /// <summary>An action (a key or a joypad button) went down this frame.</summary>
    public static bool GetAnyActionDown()
    {
        Refresh();
        return handler.GetAnyActionDown();
    }

    public static bool GetAnyButtonDown() => GetMouseButtonDown(0) || GetMouseButtonDown(1) || GetMouseButtonDown(2) || GetAnyActionDown();

    /// <summary>Waits for a primary press made after it starts.</summary>
    public static IEnumerator WaitForInput()
    {
        yield return null;
        while (!GetPrimaryButtonDown())
        {
            yield return null;
        }
    }

    /// <summary>
    /// Once a frame: the last device used sets the mode, and the joypad cursor moves. A new start of the engine (its updater
    /// gone, or the frame count going back) starts the input afresh.
    /// </summary>
    internal static void Refresh()
    {
        if (updater == null || Time.frameCount < frame)
        {
            handler = new BaseIControlAdapter();
            actions = new GamePlayerActions();
            mode = Modes.Mouse;
            frame = -1;
            lastMouse = Input.mousePosition;
            updater = new GameObject("IControl");
            UnityEngine.Object.DontDestroyOnLoad(updater);
            updater.AddComponent<IControlUpdater>();
        }
        if (frame == Time.frameCount)
        {
            return;
        }
        frame = Time.frameCount;
        var device = InputManager.ActiveDevice;
        if (device.IsAttached && (device.AnyButtonWasPressed || device.LeftStick.WasPressed || device.RightStick.WasPressed || device.DPad.WasPressed))
        {
            Apply(Modes.Joypad);
        }
        else if (Input.mousePosition != lastMouse || Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1))
        {
            Apply(Modes.Mouse);
        }
        lastMouse = Input.mousePosition;
        actions.CursorController.Update(mode == Modes.Joypad, actions.Direction.Value, handler.MousePosition);
    }

    static void Apply(Modes value)
    {
        if (mode != value)
        {
            mode = value;
            inputChanged?.Invoke();
        }
    }
}
