/*
 * While a collider on a masked layer is inside this trigger, sets the shared FollowCommand
 * attraction point to this object's position plus offset. Only one point is held, so the last
 * entry wins.
 */
using MimeDex.EventSystem;
using MimeDex.Extensions;
using UnityEngine;

namespace Game.Utilities
{
    public class AttractionPoint : MonoBehaviour
    {
        [SerializeField, DraggablePoint(DraggablePoint.Refs.None)] protected Vector3 offset;
        [SerializeField] protected LayerMask layerMask;

        void OnTriggerEnter2D(Collider2D collision)
        {
            if (LayerMaskExtensions.Contains(layerMask, collision.gameObject.layer))
            {
                FollowCommand.AttractionPoint = transform.position + offset;
            }
        }

        void OnTriggerExit2D(Collider2D collision)
        {
            if (LayerMaskExtensions.Contains(layerMask, collision.gameObject.layer))
            {
                FollowCommand.AttractionPoint = null;
            }
        }

        void OnDestroy()
        {
            // Clears the shared point unconditionally, even if another point set it since.
            FollowCommand.AttractionPoint = null;
        }
    }
}
