using System;
using MimeDex.Extensions;

namespace MimeDex.EventSystem
{
    /// <summary>The states of the joypad's play on the map; the other spellings callers use are aliases.</summary>
    public enum JoypadStates
    {
        /// <summary>Not started yet (Init has not run).</summary>
        NONE = 0,

        /// <summary>Free play: the player walks, and the joypad picks and starts the events near the cursor.</summary>
        Free,
        FREE = Free,
        Idle = Free,
        Default = Free,
        Game = Free,
        None = Free,
        MOUSE_AND_KEYBOARD = Free,
        MINIGAME = Free,
        Menu = Free,
        ItemsSelection = Free,

        /// <summary>The player walks to the event the joypad started.</summary>
        MovingToEvent,

        /// <summary>A song is chosen and the virtual cursor aims it at an event.</summary>
        Song,
        SONG = Song,
        SONGPLAYER = Song,
        Active = Song,
        Singing = Song,

        /// <summary>The song menu is open for choosing a song.</summary>
        SongSelection,
        SONGSELECT = SongSelection,

        /// <summary>The held item is combined with another one, picked with the left stick.</summary>
        Items,
        TransformLeftStick = Items,
        Handheld = Items,

        /// <summary>The joypad's marks on the map are hidden.</summary>
        HIDDEN
    }

    /// <summary>
    /// The joypad's side of the map: its state, the events it can pick (one of them the current one) and whether its virtual
    /// cursor shows. A change of input mode puts it back to free play.
    /// </summary>
    public partial class JoypadStateManager : Global<JoypadStateManager>
    {
        JoypadStates state;

        /// <summary>Raised with (new state, old state) on every set of State.</summary>
        public static event Action<JoypadStates, JoypadStates> StateChanged;

        public JoypadStates State
        {
            get => state;
            set
            {
                var old = state;
                state = value;
                StateChanged?.Invoke(value, old);
            }
        }

        public bool IsCursorVisible { get; private set; }

        public static bool Is(JoypadStates value) => Instance.State == value;

        public void Init()
        {
            IControl.OnInputChanged -= OnInputChanged;
            IControl.OnInputChanged += OnInputChanged;
            State = JoypadStates.Free;
        }

        void OnDestroy() => IControl.OnInputChanged -= OnInputChanged;

        void OnInputChanged()
        {
            HideCursor();
            ClearRegistrations();
            State = JoypadStates.Free;
        }

        public void ShowCursor() => IsCursorVisible = true;

        public void HideCursor() => IsCursorVisible = false;

        partial void ClearRegistrations();
    }
}
