// Stand-in for UnityEngine's RectTransform members and RectTransformUtility (engine, not rebuilt): anchors, pivot and size;
// the rect follows the parent's rect; UI world space is taken as screen pixels.
using System.Linq;

namespace UnityEngine
{
    public partial class RectTransform
    {
        /// <summary>An edge of the parent's rectangle.</summary>
        public enum Edge
        {
            Left = 0,
            Right = 1,
            Top = 2,
            Bottom = 3
        }

        [SerializeField] Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        [SerializeField] Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        [SerializeField] Vector2 m_SizeDelta = new Vector2(100f, 100f);
        [SerializeField] Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

        /// <summary>The parent's rect; a root, or a child of a plain Transform, has a zero one and so uses its own size.</summary>
        Rect ParentRect => parent is RectTransform p ? p.rect : Rect.zero;

        /// <summary>Where the pivot sits in the parent for a zero anchoredPosition.</summary>
        Vector2 AnchorReference
        {
            get
            {
                var pr = ParentRect;
                var anchor = m_AnchorMin + Vector2.Scale(m_AnchorMax - m_AnchorMin, m_Pivot);
                return pr.position + Vector2.Scale(pr.size, anchor);
            }
        }

        public Rect rect
        {
            get
            {
                var size = m_SizeDelta + Vector2.Scale(ParentRect.size, m_AnchorMax - m_AnchorMin);
                return new Rect(-Vector2.Scale(m_Pivot, size), size);
            }
        }

        public Vector2 anchoredPosition
        {
            get => (Vector2)localPosition - AnchorReference;
            set
            {
                var p = AnchorReference + value;
                localPosition = new Vector3(p.x, p.y, localPosition.z);
            }
        }

        public Vector2 anchorMin
        {
            get => m_AnchorMin;
            set => KeepingPosition(() => m_AnchorMin = value);
        }

        public Vector2 anchorMax
        {
            get => m_AnchorMax;
            set => KeepingPosition(() => m_AnchorMax = value);
        }

        public Vector2 pivot
        {
            get => m_Pivot;
            set => KeepingPosition(() => m_Pivot = value);
        }

        public Vector2 sizeDelta
        {
            get => m_SizeDelta;
            set
            {
                m_SizeDelta = value;
                hasChanged = true;
            }
        }

        public Vector2 offsetMin
        {
            get => anchoredPosition - Vector2.Scale(m_SizeDelta, m_Pivot);
            set
            {
                var offset = value - offsetMin;
                sizeDelta -= offset;
                anchoredPosition += Vector2.Scale(offset, Vector2.one - m_Pivot);
            }
        }

        public Vector2 offsetMax
        {
            get => anchoredPosition + Vector2.Scale(m_SizeDelta, Vector2.one - m_Pivot);
            set
            {
                var offset = value - offsetMax;
                sizeDelta += offset;
                anchoredPosition += Vector2.Scale(offset, m_Pivot);
            }
        }

        /// <summary>Anchors and pivot change around a kept anchoredPosition, as Unity stores it.</summary>
        void KeepingPosition(System.Action change)
        {
            var position = anchoredPosition;
            change();
            anchoredPosition = position;
        }

        /// <summary>Anchors the rect to one parent edge, at the given inset and size along that axis.</summary>
        public void SetInsetAndSizeFromParentEdge(Edge edge, float inset, float size)
        {
            int i = edge == Edge.Top || edge == Edge.Bottom ? 1 : 0;
            bool far = edge == Edge.Top || edge == Edge.Right;
            Vector2 min = m_AnchorMin, max = m_AnchorMax, delta = m_SizeDelta;
            min[i] = max[i] = far ? 1 : 0;
            anchorMin = min;
            anchorMax = max;
            delta[i] = size;
            sizeDelta = delta;
            var position = anchoredPosition;
            position[i] = far ? -inset - size * (1 - m_Pivot[i]) : inset + size * m_Pivot[i];
            anchoredPosition = position;
        }

        public void GetLocalCorners(Vector3[] fourCornersArray)
        {
            var r = rect;
            fourCornersArray[0] = new Vector3(r.xMin, r.yMin, 0);
            fourCornersArray[1] = new Vector3(r.xMin, r.yMax, 0);
            fourCornersArray[2] = new Vector3(r.xMax, r.yMax, 0);
            fourCornersArray[3] = new Vector3(r.xMax, r.yMin, 0);
        }

        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            GetLocalCorners(fourCornersArray);
            for (int i = 0; i < 4; i++)
            {
                fourCornersArray[i] = TransformPoint(fourCornersArray[i]);
            }
        }
    }

    /// <summary>Conversions between screen points and rectangles; a UI world point is a screen pixel, so the camera is not used.</summary>
    public static class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = rect.InverseTransformPoint(screenPoint);
            return true;
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint)
            => rect.rect.Contains((Vector2)rect.InverseTransformPoint(screenPoint));

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
            => RectangleContainsScreenPoint(rect, screenPoint);

        /// <summary>The bounds of the child's rect and the rects under it, in the root's local space.</summary>
        public static Bounds CalculateRelativeRectTransformBounds(Transform root, Transform child)
        {
            var rects = child.GetComponentsInChildren<RectTransform>();
            if (rects.Length == 0)
            {
                return new Bounds(Vector3.zero, Vector3.zero);
            }
            var corners = new Vector3[4];
            Vector3 min = Vector3.one * float.MaxValue, max = Vector3.one * float.MinValue;
            foreach (var r in rects)
            {
                r.GetWorldCorners(corners);
                foreach (var c in corners.Select(root.InverseTransformPoint))
                {
                    min = new Vector3(Mathf.Min(min.x, c.x), Mathf.Min(min.y, c.y), Mathf.Min(min.z, c.z));
                    max = new Vector3(Mathf.Max(max.x, c.x), Mathf.Max(max.y, c.y), Mathf.Max(max.z, c.z));
                }
            }
            var bounds = new Bounds();
            bounds.SetMinMax(min, max);
            return bounds;
        }
    }
}
