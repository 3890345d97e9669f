using UnityEngine;

namespace MimeDex.Extensions
{
    /// <summary>Draws a button that runs the component's method of the same label.</summary>
    public class ActionButtonAttribute : PropertyAttribute
    {
        public readonly string Label;

        public ActionButtonAttribute(string label)
        {
            Label = label;
        }
    }
}
