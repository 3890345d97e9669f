// Stand-in for TextMesh Pro's Dropdown and InputField (outside code, not served): options, value and text with their
// events; a dropdown's list is an open flag (nothing is drawn).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>A choice among options; a change of value shows the option's text and raises onValueChanged.</summary>
    public class TMP_Dropdown : Selectable, IPointerClickHandler, ISubmitHandler, ICancelHandler
    {
        /// <summary>One option: a text and an image.</summary>
        [Serializable]
        public class OptionData
        {
            [SerializeField] string m_Text;
            [SerializeField] Sprite m_Image;

            public OptionData()
            {
            }

            public OptionData(string text)
            {
                m_Text = text;
            }

            public OptionData(string text, Sprite image)
            {
                m_Text = text;
                m_Image = image;
            }

            public string text
            {
                get => m_Text;
                set => m_Text = value;
            }

            public Sprite image
            {
                get => m_Image;
                set => m_Image = value;
            }
        }

        /// <summary>The value event.</summary>
        [Serializable]
        public class DropdownEvent : UnityEvent<int>
        {
        }

        [SerializeField] RectTransform m_Template;
        [SerializeField] TMP_Text m_CaptionText;
        [SerializeField] Image m_CaptionImage;
        [SerializeField] int m_Value;
        [SerializeField] List<OptionData> m_Options = new List<OptionData>();
        [SerializeField] DropdownEvent m_OnValueChanged = new DropdownEvent();
        [NonSerialized] bool expanded;

        public TMP_Text captionText
        {
            get => m_CaptionText;
            set => m_CaptionText = value;
        }

        public List<OptionData> options
        {
            get => m_Options;
            set
            {
                m_Options = value;
                RefreshShownValue();
            }
        }

        public DropdownEvent onValueChanged
        {
            get => m_OnValueChanged;
            set => m_OnValueChanged = value;
        }

        public int value
        {
            get => m_Value;
            set => Set(value, true);
        }

        /// <summary>Whether the option list is open.</summary>
        public bool IsExpanded => expanded;

        public void SetValueWithoutNotify(int input) => Set(input, false);

        void Set(int input, bool sendCallback)
        {
            // As Unity: the request (before clamping) is compared, so -1 always refreshes the caption.
            if (input == m_Value || m_Options.Count == 0)
            {
                return;
            }
            m_Value = Mathf.Clamp(input, 0, m_Options.Count - 1);
            RefreshShownValue();
            if (sendCallback)
            {
                m_OnValueChanged.Invoke(m_Value);
            }
        }

        /// <summary>Shows the chosen option's text and image in the caption.</summary>
        public void RefreshShownValue()
        {
            var data = m_Value >= 0 && m_Value < m_Options.Count ? m_Options[m_Value] : new OptionData();
            if (m_CaptionText != null)
            {
                m_CaptionText.text = data.text ?? "";
            }
            if (m_CaptionImage != null)
            {
                m_CaptionImage.sprite = data.image;
                m_CaptionImage.enabled = data.image != null;
            }
        }

        public void AddOptions(List<OptionData> newOptions)
        {
            m_Options.AddRange(newOptions);
            RefreshShownValue();
        }

        public void AddOptions(List<string> newOptions) => AddOptions(newOptions.Select(t => new OptionData(t)).ToList());

        public void ClearOptions()
        {
            m_Options.Clear();
            m_Value = 0;
            RefreshShownValue();
        }

        public void Show()
        {
            if (IsActive() && IsInteractable())
            {
                expanded = true;
            }
        }

        public void Hide() => expanded = false;

        protected override void Awake()
        {
            base.Awake();
            if (m_Template != null)
            {
                m_Template.gameObject.SetActive(false);
            }
        }

        protected override void Start()
        {
            base.Start();
            RefreshShownValue();
        }

        public virtual void OnPointerClick(PointerEventData eventData) => Show();

        public virtual void OnSubmit(BaseEventData eventData) => Show();

        public virtual void OnCancel(BaseEventData eventData) => Hide();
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
