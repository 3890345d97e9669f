// Stand-in for UnityEngine.EventSystems' EventSystem, ExecuteEvents, UIBehaviour and BaseRaycaster (engine, not rebuilt): the
// selection, event delivery to handler components, and UI raycasts (no input module reads the devices).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.EventSystems
{
    /// <summary>Base of the UI components: the engine messages as overridable methods.</summary>
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake()
        {
        }

        protected virtual void OnEnable()
        {
        }

        protected virtual void Start()
        {
        }

        protected virtual void OnDisable()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        public virtual bool IsActive() => isActiveAndEnabled;
    }

    /// <summary>Keeps the selected object and hands events to the handlers; the last one enabled is current.</summary>
    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> systems = new List<EventSystem>();

        [SerializeField] bool m_sendNavigationEvents = true;
        [NonSerialized] GameObject selected;
        [NonSerialized] bool selecting;

        public static EventSystem current => systems.Count > 0 ? systems[systems.Count - 1] : null;

        public bool sendNavigationEvents
        {
            get => m_sendNavigationEvents;
            set => m_sendNavigationEvents = value;
        }

        public GameObject currentSelectedGameObject => selected;

        public bool alreadySelecting => selecting;

        public void SetSelectedGameObject(GameObject selection) => SetSelectedGameObject(selection, new BaseEventData(this));

        /// <summary>Deselects the old object and selects the new one, through their handlers.</summary>
        public void SetSelectedGameObject(GameObject selection, BaseEventData pointer)
        {
            if (selecting)
            {
                Debug.LogError("Attempting to select " + selection + " while already selecting an object.");
                return;
            }
            if (selection == selected)
            {
                return;
            }
            selecting = true;
            ExecuteEvents.Execute(selected, pointer, ExecuteEvents.deselectHandler);
            selected = selection;
            ExecuteEvents.Execute(selected, pointer, ExecuteEvents.selectHandler);
            selecting = false;
        }

        /// <summary>What every active raycaster hits at the pointer's position, topmost first.</summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            foreach (var raycaster in BaseRaycaster.all.ToArray())
            {
                if (raycaster.IsActive())
                {
                    raycaster.Raycast(eventData, raycastResults);
                }
            }
            var sorted = raycastResults.OrderByDescending(r => r.sortingOrder).ThenByDescending(r => r.depth).ToList();
            raycastResults.Clear();
            raycastResults.AddRange(sorted);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            systems.Add(this);
        }

        protected override void OnDisable()
        {
            systems.Remove(this);
            base.OnDisable();
        }
    }

    /// <summary>Finds what a pointer is over; each active one is asked by EventSystem.RaycastAll.</summary>
    public abstract class BaseRaycaster : UIBehaviour
    {
        internal static readonly List<BaseRaycaster> all = new List<BaseRaycaster>();

        public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);

        protected override void OnEnable()
        {
            base.OnEnable();
            all.Add(this);
        }

        protected override void OnDisable()
        {
            all.Remove(this);
            base.OnDisable();
        }
    }

    /// <summary>Delivers an event to the handler components of an object.</summary>
    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        public static T ValidateEventData<T>(BaseEventData data) where T : class
            => data as T ?? throw new ArgumentException($"Invalid type: {data?.GetType()} passed to event expecting {typeof(T)}");

        public static EventFunction<IPointerDownHandler> pointerDownHandler => (h, d) => h.OnPointerDown(ValidateEventData<PointerEventData>(d));

        public static EventFunction<IPointerClickHandler> pointerClickHandler => (h, d) => h.OnPointerClick(ValidateEventData<PointerEventData>(d));

        public static EventFunction<IBeginDragHandler> beginDragHandler => (h, d) => h.OnBeginDrag(ValidateEventData<PointerEventData>(d));

        public static EventFunction<IEndDragHandler> endDragHandler => (h, d) => h.OnEndDrag(ValidateEventData<PointerEventData>(d));

        public static EventFunction<ISelectHandler> selectHandler => (h, d) => h.OnSelect(d);

        public static EventFunction<IDeselectHandler> deselectHandler => (h, d) => h.OnDeselect(d);

        public static EventFunction<ISubmitHandler> submitHandler => (h, d) => h.OnSubmit(d);

        /// <summary>Calls the function on each active handler of the target; an exception is logged. True when one handled it.</summary>
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            var handlers = Handlers<T>(target);
            foreach (var handler in handlers)
            {
                try
                {
                    functor(handler, eventData);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            return handlers.Count > 0;
        }

        static List<T> Handlers<T>(GameObject go)
        {
            if (go == null || !go.activeInHierarchy)
            {
                return new List<T>();
            }
            return go.GetComponents<Component>().Where(c => c is T && (!(c is Behaviour b) || b.isActiveAndEnabled)).Cast<T>().ToList();
        }
    }
}
