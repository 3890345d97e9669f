// Stand-in for UnityEngine.EventSystems' event data and handler interfaces (engine, not rebuilt): what the UI events carry.

namespace UnityEngine.EventSystems
{
    /// <summary>Marks a component that receives UI events.</summary>
    public interface IEventSystemHandler
    {
    }

    /// <summary>The pointer entered the object.</summary>
    public interface IPointerEnterHandler : IEventSystemHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    /// <summary>The pointer left the object.</summary>
    public interface IPointerExitHandler : IEventSystemHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }

    /// <summary>A pointer button went down over the object.</summary>
    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    /// <summary>A pointer button went up after going down over the object.</summary>
    public interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    /// <summary>A pointer button was pressed and released over the object.</summary>
    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    /// <summary>A drag starts on the object.</summary>
    public interface IBeginDragHandler : IEventSystemHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    /// <summary>The object is dragged.</summary>
    public interface IDragHandler : IEventSystemHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    /// <summary>A drag of the object ended.</summary>
    public interface IEndDragHandler : IEventSystemHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }

    /// <summary>The scroll wheel moved over the object.</summary>
    public interface IScrollHandler : IEventSystemHandler
    {
        void OnScroll(PointerEventData eventData);
    }

    /// <summary>The object became the selection.</summary>
    public interface ISelectHandler : IEventSystemHandler
    {
        void OnSelect(BaseEventData eventData);
    }

    /// <summary>The object stopped being the selection.</summary>
    public interface IDeselectHandler : IEventSystemHandler
    {
        void OnDeselect(BaseEventData eventData);
    }

    /// <summary>A navigation move while the object is selected.</summary>
    public interface IMoveHandler : IEventSystemHandler
    {
        void OnMove(AxisEventData eventData);
    }

    /// <summary>Submit pressed while the object is selected.</summary>
    public interface ISubmitHandler : IEventSystemHandler
    {
        void OnSubmit(BaseEventData eventData);
    }

    /// <summary>The data of a UI event.</summary>
    public class BaseEventData
    {
        readonly EventSystem eventSystem;

        public BaseEventData(EventSystem eventSystem)
        {
            this.eventSystem = eventSystem;
        }

        public GameObject selectedObject
        {
            get => eventSystem?.currentSelectedGameObject;
            set => eventSystem?.SetSelectedGameObject(value, this);
        }
    }

    /// <summary>The data of a pointer event.</summary>
    public class PointerEventData : BaseEventData
    {
        /// <summary>The mouse buttons.</summary>
        public enum InputButton
        {
            Left = 0,
            Right = 1,
            Middle = 2
        }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public InputButton button { get; set; }

        public Vector2 position { get; set; }
    }

    /// <summary>The data of a navigation move.</summary>
    public class AxisEventData : BaseEventData
    {
        public AxisEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public MoveDirection moveDir { get; set; }
    }

    /// <summary>A navigation direction.</summary>
    public enum MoveDirection
    {
        Left = 0,
        Up = 1,
        Right = 2,
        Down = 3,
        None = 4
    }

    /// <summary>One object hit by a UI raycast.</summary>
    public struct RaycastResult
    {
        public GameObject gameObject;
        public int depth;
        public int sortingOrder;
    }
}
