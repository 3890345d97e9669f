/*
 * Forwards Unity's OnMouseDown, sent when the pointer is pressed over this object's collider, to a
 * UnityEvent.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Game.Utilities
{
    public class Collider2DMouseEventDispatcher : MonoBehaviour
    {
        [SerializeField]
        protected UnityEvent onMouseDown;

        void OnMouseDown()
        {
            onMouseDown.Invoke();
        }
    }
}
