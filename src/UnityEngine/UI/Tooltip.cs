/*
 * Selectable UI component that shows and hides the GameObject of m_TooltipTarget. The target is
 * hidden in Awake, shown on pointer enter, hidden on pointer exit, and toggled on submit. Each
 * pointer handler runs the Selectable base first; none of the handlers then acts, or raises
 * onMouseEnter or onMouseExit, while the component is inactive or not interactable. With a null
 * target, show, hide and toggle do nothing, but the events still fire.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;

namespace UnityEngine.UI
{
    [AddComponentMenu("UI/Tooltip")]
    public class Tooltip : Selectable, ISubmitHandler
    {
        [Serializable]
        public class TooltipOverEvent : UnityEvent
        { }

        /// <summary>
        /// FormerlySerializedAs keeps data saved under the field names onMouseEnter and
        /// onMouseExit.
        /// </summary>
        [FormerlySerializedAs("onMouseEnter")]
        [SerializeField]
        private TooltipOverEvent m_OnMouseEnter = new TooltipOverEvent();

        [FormerlySerializedAs("onMouseExit")]
        [SerializeField]
        private TooltipOverEvent m_OnMouseExit = new TooltipOverEvent();

        /// <summary>
        /// AdditionalDefaultControls.CreateTooltip assigns this to the panel it builds.
        /// </summary>
        public RectTransform m_TooltipTarget;


        public TooltipOverEvent onMouseEnter
        {
            get
            {
                return m_OnMouseEnter;
            }

            set
            {
                m_OnMouseEnter = value;
            }
        }

        public TooltipOverEvent onMouseExit
        {
            get
            {
                return m_OnMouseExit;
            }

            set
            {
                m_OnMouseExit = value;
            }
        }

        protected override void Awake()
        {
            base.Awake();
            // Starts hidden whatever the target's saved active state is.
            Hide();
        }

        public override void OnPointerEnter(UnityEngine.EventSystems.PointerEventData eventData)
        {
            base.OnPointerEnter(eventData);
            // The base call comes first, so Selectable's own pointer handling runs even when this
            // guard returns.
            if (!IsActive() || !IsInteractable())
                return;
            Show();
            onMouseEnter.Invoke();
        }

        public override void OnPointerExit(UnityEngine.EventSystems.PointerEventData eventData)
        {
            base.OnPointerExit(eventData);
            if (!IsActive() || !IsInteractable())
                return;
            Hide();
            onMouseExit.Invoke();
        }

        /// <summary>
        /// Submit toggles visibility and raises neither onMouseEnter nor onMouseExit.
        /// </summary>
        public virtual void OnSubmit(BaseEventData eventData)
        {
            if (!IsActive() || !IsInteractable())
                return;
           
            ShowOrHide();
        }

        private void ShowOrHide()
        {
            if (m_TooltipTarget != null)
            { 
                // Checks activeSelf rather than activeInHierarchy, so an inactive parent does not
                // change which branch runs.
                if (m_TooltipTarget.gameObject.activeSelf)
                {
                    m_TooltipTarget.gameObject.SetActive(false);
                }
                else
                {
                    m_TooltipTarget.gameObject.SetActive(true);
                }
            }
        }

        private void Show()
        {
            if (m_TooltipTarget != null) {  m_TooltipTarget.gameObject.SetActive(true); }
        }

        private void Hide()
        {
            if (m_TooltipTarget != null) { m_TooltipTarget.gameObject.SetActive(false); }
        }
    }
}
