using System.Linq;
using UniRx;
using UnityEngine;

namespace MimeDex.EventSystem
{
    /// <summary>Something the joypad's pad can focus and select.</summary>
    public interface InControlSelectable
    {
        Transform transform { get; }

        bool IsSelectable { get; }

        void OnFocus();

        void OnBlur();

        void OnSelected();
    }

    /// <summary>A component the joypad's pad can focus and select.</summary>
    public abstract class SelectableMonoBehaviour : MonoBehaviour, InControlSelectable
    {
        public abstract bool IsSelectable { get; }

        public abstract void OnFocus();

        public abstract void OnBlur();

        public abstract void OnSelected();
    }

    /// <summary>Moves the focus among the selectables of one kind with the pad: to the nearest one in the pressed direction.</summary>
    public class InControlSelectionManager : MonoBehaviour
    {
        public readonly ReactiveProperty<InControlSelectable> Current = new ReactiveProperty<InControlSelectable>();

        private InControlSelectable[] candidates = new InControlSelectable[0];

        /// <summary>Focuses first, and from then on moves among the live components of type T.</summary>
        public void Init<T>(T first) where T : SelectableMonoBehaviour
        {
            candidates = FindObjectsOfType<T>();
            Focus(first);
        }

        public void Clear() => Focus(null);

        private void Focus(InControlSelectable item)
        {
            Current.Value?.OnBlur();
            Current.Value = item;
            item?.OnFocus();
        }

        private void Update()
        {
            var actions = IControl.Actions;
            var from = Current.Value;
            if (from == null)
            {
                return;
            }
            var direction = Pressed(actions.RightPad) * Vector2.right + Pressed(actions.LeftPad) * Vector2.left
                + Pressed(actions.UpPad) * Vector2.up + Pressed(actions.DownPad) * Vector2.down;
            if (direction == Vector2.zero)
            {
                return;
            }
            var next = candidates
                .Where(c => (Object)c != null && c != from && c.IsSelectable)
                .Select(c => (item: c, offset: (Vector2)(c.transform.position - from.transform.position)))
                .Where(c => Vector2.Dot(c.offset.normalized, direction.normalized) > 0.5f)
                .OrderBy(c => c.offset.sqrMagnitude)
                .Select(c => c.item)
                .FirstOrDefault();
            if (next != null)
            {
                Focus(next);
            }
        }

        private static float Pressed(InControl.PlayerAction action) => action.WasPressed || action.WasRepeated ? 1f : 0f;
    }
}
