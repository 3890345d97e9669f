// Stand-in for UnityEngine.Input (a device, not rebuilt): keys, buttons, mouse buttons and position, set by the host or a test
// through EngineLoop and read by the game during the next frame; a "down" or "up" lasts the one frame where the state changed.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Keyboard keys and mouse buttons.</summary>
    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2
    }

    /// <summary>The input state of the current frame.</summary>
    public static class Input
    {
        static readonly HashSet<string> pending = new HashSet<string>();
        static HashSet<string> held = new HashSet<string>();
        static HashSet<string> previous = new HashSet<string>();
        static Vector3 pendingMouse;

        public static Vector3 mousePosition { get; private set; }

        public static bool GetKey(KeyCode key) => held.Contains(Key(key));

        public static bool GetKeyDown(KeyCode key) => Down(Key(key));

        public static bool GetMouseButton(int button) => held.Contains(Mouse(button));

        public static bool GetMouseButtonDown(int button) => Down(Mouse(button));

        public static bool GetMouseButtonUp(int button) => Up(Mouse(button));

        public static bool GetButtonDown(string name) => Down(Button(name));

        static bool Down(string id) => held.Contains(id) && !previous.Contains(id);

        static bool Up(string id) => !held.Contains(id) && previous.Contains(id);

        static string Key(KeyCode key) => "key:" + key;

        static string Mouse(int button) => "mouse:" + button;

        static string Button(string name) => "button:" + name;

        internal static void Set(string id, bool down)
        {
            if (down)
            {
                pending.Add(id);
            }
            else
            {
                pending.Remove(id);
            }
        }

        internal static void NextFrame()
        {
            previous = held;
            held = new HashSet<string>(pending);
            mousePosition = pendingMouse;
        }

        internal static void ResetState()
        {
            pending.Clear();
            held = new HashSet<string>();
            previous = new HashSet<string>();
            pendingMouse = mousePosition = Vector3.zero;
        }

        internal static void SetMouse(Vector3 position) => pendingMouse = position;

        internal static string KeyId(KeyCode key) => Key(key);

        internal static string MouseId(int button) => Mouse(button);

        internal static string ButtonId(string name) => Button(name);
    }

    public static partial class EngineLoop
    {
        /// <summary>Holds or releases a key from the next frame on.</summary>
        public static void SetKey(KeyCode key, bool held) => Input.Set(Input.KeyId(key), held);

        /// <summary>Holds or releases a named button (such as "Start") from the next frame on.</summary>
        public static void SetButton(string name, bool held) => Input.Set(Input.ButtonId(name), held);

        /// <summary>Holds or releases a mouse button from the next frame on.</summary>
        public static void SetMouseButton(int button, bool held) => Input.Set(Input.MouseId(button), held);

        /// <summary>Moves the mouse, in screen pixels, from the next frame on.</summary>
        public static void SetMousePosition(Vector2 position) => Input.SetMouse(position);
    }
}
