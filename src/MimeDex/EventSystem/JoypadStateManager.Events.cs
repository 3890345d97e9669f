using System;
using System.Collections.Generic;

namespace MimeDex.EventSystem
{
    /// <summary>The events the joypad can pick: registered while the cursor is on them, cycled through, one of them current.</summary>
    public partial class JoypadStateManager
    {
        readonly List<XMLInterpreter> registered = new List<XMLInterpreter>();
        int index;

        public static event Action<MapEvent> OnRegister;

        public static event Action<MapEvent> OnUnregister;

        /// <summary>Raised with the new current event (null when none is left).</summary>
        public static event Action<MapEvent> OnSelect;

        public static event Action OnClear;

        public XMLInterpreter current => registered.Count > 0 ? registered[index] : null;

        /// <summary>The current event's place among the registered ones; setting it wraps around them.</summary>
        public int currentIndex
        {
            get => index;
            set
            {
                if (registered.Count == 0)
                {
                    return;
                }
                index = value.DivMod(registered.Count);
                OnSelect?.Invoke(current as MapEvent);
            }
        }

        /// <summary>Adds an event once (repeats are ignored); the first one becomes current.</summary>
        public void Register(XMLInterpreter interpreter)
        {
            if (interpreter == null || registered.Contains(interpreter))
            {
                return;
            }
            registered.Add(interpreter);
            OnRegister?.Invoke(interpreter as MapEvent);
            if (registered.Count == 1)
            {
                currentIndex = 0;
            }
        }

        public void Unregister(XMLInterpreter interpreter)
        {
            int i = registered.IndexOf(interpreter);
            if (i < 0)
            {
                return;
            }
            bool wasCurrent = i == index;
            registered.RemoveAt(i);
            if (i < index || index >= registered.Count)
            {
                index = Math.Max(0, index - 1);
            }
            OnUnregister?.Invoke(interpreter as MapEvent);
            if (wasCurrent)
            {
                OnSelect?.Invoke(current as MapEvent);
            }
        }

        partial void ClearRegistrations()
        {
            registered.Clear();
            index = 0;
            OnClear?.Invoke();
        }
    }
}
