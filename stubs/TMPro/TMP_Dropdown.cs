// Stand-in for TextMesh Pro's Dropdown and InputField (outside code, not served): the dropdown is UnityEngine.UI's with a
// TextMesh Pro caption; the input field keeps its text.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>A choice among options; a change of value shows the option's text and raises onValueChanged.</summary>
    public class TMP_Dropdown : DropdownBase<TMP_Text>
    {
        protected override void SetText(TMP_Text caption, string text) => caption.text = text;
    }

    /// <summary>An editable text field: it keeps its text and shows it in its text component.</summary>
    public class TMP_InputField : Selectable
    {
        [SerializeField] TMP_Text m_TextComponent;
        [SerializeField] protected string m_Text = "";

        public string text
        {
            get => m_Text;
            set
            {
                m_Text = value ?? "";
                if (m_TextComponent != null)
                {
                    m_TextComponent.text = m_Text;
                }
            }
        }
    }
}
