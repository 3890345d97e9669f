/*
 * Scales an object by its vertical position inside whichever of several rectangles contains it,
 * each with its own size range. Area holds a serialized rect and sizes and exposes them read-only.
 * Areas are tested in array order and the first hit wins. If none contains the item, its scale is
 * the plain base size. When selected, a gizmo draws one trapezoid per area.
 */
using System;
using UnityEngine;

namespace Game.Utilities.Prospective
{
    [Serializable]
    public class Area
    {
        [DraggablePoint]
        [SerializeField] protected Rect rect = new Rect(0f, 0f, 1f, 1f);
        [Range(0f, 2f)] [SerializeField] protected float maxSize = 1f;
        [Range(0f, 2f)] [SerializeField] protected float minSize = 0.5f;

        public Rect Rect { get { return rect; } }
        public float MaxSize { get { return maxSize; } }
        public float MinSize { get { return minSize; } }
        public Vector2 Size { get { return rect.size; } }
        public Vector2 Center { get { return rect.center; } }
    }

    public class MultiAreaProspective : MonoBehaviour, IMapProspectiveAdapter
    {
        [SerializeField] protected Area[] areas;

        public void Apply(Transform item, float baseSize)
        {
            // Default used when no area contains the item.
            float scale = baseSize;
            Vector3 prevScale = item.localScale;

            foreach (Area area in areas)
            {
                // The areas' rects are relative to this object, for the test and the scale alike.
                if (area.Rect.Contains(item.position - transform.position))
                {
                    float elementHeight = area.Size.y;
                    // Example: this object at y 0, rect yMin 0 and height 4, MaxSize 1.2, MinSize
                    // 0.4, item at y 1, baseSize 1 gives (1.2 - 1 / 4 * 0.8) * 1 = 1.0.
                    scale = (area.MaxSize - (item.position.y - transform.position.y - area.Rect.yMin) / elementHeight * (area.MaxSize - area.MinSize)) * baseSize;
                    // Stops at the first match, so with overlapping rects the earlier area in the
                    // array takes precedence.
                    break;
                }
            }
            
            // The sign of x is kept so flipped items stay flipped; z is forced to 1.
            item.localScale = new Vector3(prevScale.x > 0 ? scale : -scale, scale, 1f);
        }

        private void OnDrawGizmosSelected()
        {
            foreach (Area area in areas)
            {
                Gizmos.color = Color.yellow;
                float elementHeight = area.Size.y;
                // The height term cancels, leaving MinSize times the rect's width for the top
                // edge. The points are taken from the rect as stored, without this object's
                // position added.
                float scale = (area.MaxSize - (area.Rect.yMax - area.Rect.yMin) / elementHeight * (area.MaxSize - area.MinSize)) * area.Size.x;

                Vector2 northPoint = area.Center + area.Size.y * 0.5f * Vector2.up;
                Vector2 southPoint = area.Center + area.Size.y * 0.5f * Vector2.down;

                Vector2 northWestPoint = northPoint + (Vector2.left * scale * 0.5f);
                Vector2 northEastPoint = northPoint + (Vector2.right * scale * 0.5f);

                Vector2 southWestPoint = southPoint + (area.Size.x * 0.5f * (area.MaxSize) * Vector2.left);
                Vector2 southEastPoint = southPoint + (area.Size.x * 0.5f * (area.MaxSize) * Vector2.right);

                Gizmos.DrawLine(northWestPoint, northEastPoint);
                Gizmos.DrawLine(northWestPoint, southWestPoint);
                Gizmos.DrawLine(northEastPoint, southEastPoint);
                Gizmos.DrawLine(southWestPoint, southEastPoint);
            }
        }
    }
}
