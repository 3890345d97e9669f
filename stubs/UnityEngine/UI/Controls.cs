// Stand-in for UnityEngine.UI's Dropdown, InputField, ScrollRect and DefaultControls (engine, not rebuilt): options, values,
// text and scroll positions with their events; a dropdown's list is an open flag (nothing is drawn).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>A choice among options; a change of value shows the option's text and raises onValueChanged.</summary>
    public class Dropdown : Selectable, IPointerClickHandler, ISubmitHandler, ICancelHandler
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

            public OptionData(Sprite image)
            {
                m_Image = image;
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
        [SerializeField] Text m_CaptionText;
        [SerializeField] Image m_CaptionImage;
        [SerializeField] int m_Value;
        [SerializeField] List<OptionData> m_Options = new List<OptionData>();
        [SerializeField] DropdownEvent m_OnValueChanged = new DropdownEvent();
        [NonSerialized] bool expanded;

        public RectTransform template
        {
            get => m_Template;
            set => m_Template = value;
        }

        public Text captionText
        {
            get => m_CaptionText;
            set => m_CaptionText = value;
        }

        public Image captionImage
        {
            get => m_CaptionImage;
            set => m_CaptionImage = value;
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

        public void AddOptions(List<Sprite> newOptions) => AddOptions(newOptions.Select(s => new OptionData(s)).ToList());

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

    /// <summary>An editable text field: a change raises onValueChanged, ending the edit raises onEndEdit.</summary>
    public class InputField : Selectable, ISubmitHandler
    {
        /// <summary>The end-of-edit event.</summary>
        [Serializable]
        public class SubmitEvent : UnityEvent<string>
        {
        }

        /// <summary>The text change event.</summary>
        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        [SerializeField] Text m_TextComponent;
        [SerializeField] Graphic m_Placeholder;
        [SerializeField] protected string m_Text = "";
        [SerializeField] int m_CharacterLimit;
        [SerializeField] SubmitEvent m_OnEndEdit = new SubmitEvent();
        [SerializeField] OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        [NonSerialized] bool focused;

        public string text
        {
            get => m_Text;
            set => SetText(value, true);
        }

        public void SetTextWithoutNotify(string input) => SetText(input, false);

        public Text textComponent
        {
            get => m_TextComponent;
            set => m_TextComponent = value;
        }

        public Graphic placeholder
        {
            get => m_Placeholder;
            set => m_Placeholder = value;
        }

        public int characterLimit
        {
            get => m_CharacterLimit;
            set => m_CharacterLimit = value;
        }

        public SubmitEvent onEndEdit
        {
            get => m_OnEndEdit;
            set => m_OnEndEdit = value;
        }

        public OnChangeEvent onValueChanged
        {
            get => m_OnValueChanged;
            set => m_OnValueChanged = value;
        }

        public bool isFocused => focused;

        void SetText(string value, bool sendCallback)
        {
            value = value ?? "";
            if (m_CharacterLimit > 0 && value.Length > m_CharacterLimit)
            {
                value = value.Substring(0, m_CharacterLimit);
            }
            if (value == m_Text)
            {
                return;
            }
            m_Text = value;
            if (m_TextComponent != null)
            {
                m_TextComponent.text = value;
            }
            if (m_Placeholder != null)
            {
                m_Placeholder.enabled = value.Length == 0;
            }
            if (sendCallback)
            {
                m_OnValueChanged.Invoke(value);
            }
        }

        public void ActivateInputField() => focused = IsActive() && IsInteractable();

        /// <summary>Ends the edit: onEndEdit gets the text.</summary>
        public void DeactivateInputField()
        {
            if (focused)
            {
                focused = false;
                m_OnEndEdit.Invoke(m_Text);
            }
        }

        public override void OnSelect(BaseEventData eventData)
        {
            base.OnSelect(eventData);
            ActivateInputField();
        }

        public override void OnDeselect(BaseEventData eventData)
        {
            DeactivateInputField();
            base.OnDeselect(eventData);
        }

        public virtual void OnSubmit(BaseEventData eventData)
        {
            if (focused)
            {
                DeactivateInputField();
            }
            else
            {
                ActivateInputField();
            }
        }
    }

    /// <summary>Scrolls a content rect inside a viewport; normalized positions move the content and raise onValueChanged.</summary>
    public class ScrollRect : UIBehaviour
    {
        /// <summary>The scroll position event.</summary>
        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2>
        {
        }

        [SerializeField] RectTransform m_Content;
        [SerializeField] RectTransform m_Viewport;
        [SerializeField] bool m_Horizontal = true;
        [SerializeField] bool m_Vertical = true;
        [SerializeField] ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

        public RectTransform content
        {
            get => m_Content;
            set => m_Content = value;
        }

        public RectTransform viewport
        {
            get => m_Viewport;
            set => m_Viewport = value;
        }

        public bool horizontal
        {
            get => m_Horizontal;
            set => m_Horizontal = value;
        }

        public bool vertical
        {
            get => m_Vertical;
            set => m_Vertical = value;
        }

        public ScrollRectEvent onValueChanged
        {
            get => m_OnValueChanged;
            set => m_OnValueChanged = value;
        }

        public Vector2 velocity { get; set; }

        public void StopMovement() => velocity = Vector2.zero;

        public float horizontalNormalizedPosition
        {
            get => GetNormalized(0);
            set => SetNormalized(value, 0);
        }

        public float verticalNormalizedPosition
        {
            get => GetNormalized(1);
            set => SetNormalized(value, 1);
        }

        public Vector2 normalizedPosition
        {
            get => new Vector2(GetNormalized(0), GetNormalized(1));
            set
            {
                SetNormalized(value.x, 0);
                SetNormalized(value.y, 1);
            }
        }

        RectTransform ViewRect => m_Viewport != null ? m_Viewport : transform as RectTransform;

        /// <summary>How far the content is scrolled on an axis: 0 at its start (left or bottom), 1 at its end.</summary>
        float GetNormalized(int axis)
        {
            if (m_Content == null)
            {
                return 0;
            }
            var view = ViewRect.rect;
            var bounds = RectTransformUtility.CalculateRelativeRectTransformBounds(ViewRect, m_Content);
            float hidden = bounds.size[axis] - view.size[axis];
            if (hidden <= 0)
            {
                return view.min[axis] > bounds.min[axis] ? 1 : 0;
            }
            return (view.min[axis] - bounds.min[axis]) / hidden;
        }

        void SetNormalized(float value, int axis)
        {
            if (m_Content == null)
            {
                return;
            }
            var view = ViewRect.rect;
            var bounds = RectTransformUtility.CalculateRelativeRectTransformBounds(ViewRect, m_Content);
            float hidden = bounds.size[axis] - view.size[axis];
            float shift = view.min[axis] - value * hidden - bounds.min[axis];
            if (Mathf.Abs(shift) < 0.01f)
            {
                return;
            }
            var position = m_Content.anchoredPosition;
            position[axis] += shift;
            m_Content.anchoredPosition = position;
            m_OnValueChanged.Invoke(normalizedPosition);
        }
    }

    /// <summary>Builds default UI controls.</summary>
    public static class DefaultControls
    {
        /// <summary>The sprites the built controls use.</summary>
        public struct Resources
        {
            public Sprite standard;
            public Sprite background;
            public Sprite inputField;
            public Sprite knob;
            public Sprite checkmark;
            public Sprite dropdown;
            public Sprite mask;
        }

        /// <summary>An unparented "Image" object, 100 by 100, with an Image.</summary>
        public static GameObject CreateImage(Resources resources)
        {
            var go = new GameObject("Image", typeof(RectTransform));
            ((RectTransform)go.transform).sizeDelta = new Vector2(100f, 100f);
            go.AddComponent<Image>();
            return go;
        }
    }
}
