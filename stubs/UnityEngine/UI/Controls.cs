// Stand-in for UnityEngine.UI's Dropdown, InputField, ScrollRect and DefaultControls (engine, not rebuilt): a dropdown's options,
// value and caption with its event, scroll positions; a dropdown's list is an open flag (nothing is drawn).
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>The dropdown shared by Dropdown and TextMesh Pro's TMP_Dropdown: options, value and a caption of the given text type.</summary>
    public abstract class DropdownBase<TText> : Selectable, IPointerClickHandler, ISubmitHandler where TText : Graphic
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
        [SerializeField] TText m_CaptionText;
        [SerializeField] Image m_CaptionImage;
        [SerializeField] int m_Value;
        [SerializeField] List<OptionData> m_Options = new List<OptionData>();
        [SerializeField] DropdownEvent m_OnValueChanged = new DropdownEvent();
        [NonSerialized] bool expanded;

        public TText captionText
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
                SetText(m_CaptionText, data.text ?? "");
            }
            if (m_CaptionImage != null)
            {
                m_CaptionImage.sprite = data.image;
                m_CaptionImage.enabled = data.image != null;
            }
        }

        protected abstract void SetText(TText caption, string text);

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
    }

    /// <summary>A choice among options; a change of value shows the option's text and raises onValueChanged.</summary>
    public class Dropdown : DropdownBase<Text>
    {
        protected override void SetText(Text caption, string text) => caption.text = text;
    }

    /// <summary>An editable text field (looked up by type only).</summary>
    public class InputField : Selectable
    {
    }

    /// <summary>Scrolls a content rect inside a viewport; normalized positions move the content.</summary>
    public class ScrollRect : UIBehaviour
    {
        [SerializeField] RectTransform m_Content;
        [SerializeField] RectTransform m_Viewport;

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

        public float verticalNormalizedPosition
        {
            get => GetNormalized(1);
            set => SetNormalized(value, 1);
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
        }
    }

    /// <summary>Builds default UI controls.</summary>
    public static class DefaultControls
    {
        /// <summary>The sprites the built controls use.</summary>
        public struct Resources
        {
            public Sprite standard;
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
