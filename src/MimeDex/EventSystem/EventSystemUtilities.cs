using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace MimeDex.EventSystem
{
    /// <summary>What of the UI lies under the cursor.</summary>
    public static class EventSystemUtilities
    {
        /// <summary>The UI hit at the cursor, topmost first (none without an event system).</summary>
        public static List<RaycastResult> RaycastedResults
        {
            get
            {
                var results = new List<RaycastResult>();
                var system = UnityEngine.EventSystems.EventSystem.current;
                if (system != null)
                {
                    system.RaycastAll(new PointerEventData(system) { position = IControl.cursorPosition }, results);
                }
                return results;
            }
        }

        public static bool IsOverUI => RaycastedResults.Count > 0;
    }

    /// <summary>A touch swipe reader; only its settings are kept (its one user turns itself off).</summary>
    public class TouchGesture
    {
        /// <summary>The swipe's thresholds.</summary>
        [Serializable]
        public class GestureSettings
        {
        }
    }
}
