using UnityEngine;

namespace Game.Utilities.Localization
{
    /// <summary>
    /// Marks a string field for a custom term picker. Filter narrows the terms offered; an empty
    /// filter passes no restriction. TermPrefix narrows them to the terms that begin with it.
    /// </summary>
    public class TermsEditor : PropertyAttribute
    {
        public string Filter { get; private set; }
        public string TermPrefix { get; private set; }
        public TermsEditor(string filter = "", string termPrefix = "")
        {
            Filter = filter;
            TermPrefix = termPrefix;
        }
    }
}
