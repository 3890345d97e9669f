/*
 * Scales an object by how high it stands inside one rectangle, to give a perspective effect, and
 * serves as the adapter that MapProspective forwards to. At the rect's bottom edge the scale is
 * MaxSize times the base size, and at its top edge it is MinSize times it, varying linearly in
 * between. Positions outside the rect extrapolate along the same line. When the object is
 * selected, a gizmo draws the resulting trapezoid.
 */
using UnityEngine;

namespace Game.Utilities.Prospective
{
    public class AreaProspective : MonoBehaviour, IMapProspectiveAdapter
    {
        [DraggablePoint] public Rect Area = new Rect(0f, 0f, 1f, 1f);
        [Range(0f, 2f)] public float MaxSize = 1f;
        [Range(0f, 2f)] public float MinSize = 0.5f;

        public void Apply(Transform item, float baseSize)
        {
            Vector3 prevScale = item.localScale;
            float elementHeight = Area.size.y;
            // Area is compared with the item's world position as is. Example: Area y from 0 to 1,
            // MaxSize 1, MinSize 0.5, baseSize 2, item at y 0.5 gives (1 - 0.5 / 1 * 0.5) * 2 =
            // 1.5.
            float scale = (MaxSize - (item.position.y - Area.yMin) / elementHeight * (MaxSize - MinSize)) * baseSize;
            // Keeps the sign of x so a horizontally flipped item stays flipped, and forces z to 1.
            item.localScale = new Vector3(prevScale.x > 0 ? scale : -scale, scale, 1f);
        }

        void OnDrawGizmosSelected()
        {
            Gizmos.color = Color.yellow;
            float elementHeight = Area.size.y;
            // The height term cancels to 1, so this is MinSize times the rect's width: the width
            // of the top edge, while the bottom edge below uses MaxSize.
            float scale = (MaxSize - (Area.yMax - Area.yMin) / elementHeight * (MaxSize - MinSize)) * Area.size.x;

            Vector2 northPoint = Area.center + Area.size.y * 0.5f * Vector2.up;
            Vector2 southPoint = Area.center + Area.size.y * 0.5f * Vector2.down;

            Vector2 northWestPoint = northPoint + (Vector2.left * scale * 0.5f);
            Vector2 northEastPoint = northPoint + (Vector2.right * scale * 0.5f);

            Vector2 southWestPoint = southPoint + (Area.size.x * 0.5f * (MaxSize) * Vector2.left);
            Vector2 southEastPoint = southPoint + (Area.size.x * 0.5f * (MaxSize) * Vector2.right);

            Gizmos.DrawLine(northWestPoint, northEastPoint);
            Gizmos.DrawLine(northWestPoint, southWestPoint);
            Gizmos.DrawLine(northEastPoint, southEastPoint);
            Gizmos.DrawLine(southWestPoint, southEastPoint);
        }
    }
}
