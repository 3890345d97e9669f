using System;

namespace MimeDex.EventSystem
{
    /// <summary>A map character's or object's event; the active page's icon attribute names the cursor shown over it.</summary>
    public class MapEvent : XMLInterpreter
    {
        public static string[] ICONS = { "default", "talk", "look", "take", "exit" };

        public int IconID => Math.Max(0, Array.IndexOf(ICONS, CurrentPage?.Attributes["icon"]?.Value));
    }
}
