using UnityEngine;

namespace Game.Utilities.Localization
{
    /// <summary>
    /// Marks a string field for a custom term picker. Filter narrows the terms offered; an empty
    /// filter passes no restriction.
    /// </summary>
    public class TermsEditor : PropertyAttribute
    {
        public string Filter { get; private set; }
        public TermsEditor(string filter = "")
        {
            Filter = filter;
        }
    }
}
