// Stand-in for UnityEngine.UI's canvas helpers and layout types (engine, not rebuilt): CanvasScaler (scale factor), GraphicRaycaster
// (graphics under the pointer), masks, layout groups (settings and size sums; children are not moved), LayoutUtility.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>Sets its canvas's scale factor: constant, or from the screen against a reference resolution.</summary>
    [RequireComponent(typeof(Canvas))]
    public class CanvasScaler : UIBehaviour
    {
        /// <summary>How the scale factor is chosen.</summary>
        public enum ScaleMode
        {
            /// <summary>
            /// ConstantPhysicalSize is accepted, but this stub handles it like ConstantPixelSize
            /// and keeps m_ScaleFactor; Unity derives the scale from the screen DPI in that mode.
            /// </summary>
            ConstantPixelSize = 0,
            ScaleWithScreenSize = 1,
            ConstantPhysicalSize = 2
        }

        [SerializeField] ScaleMode m_UiScaleMode;
        [SerializeField] float m_ScaleFactor = 1f;
        [SerializeField] Vector2 m_ReferenceResolution = new Vector2(800f, 600f);
        [SerializeField] float m_MatchWidthOrHeight;

        public Vector2 referenceResolution
        {
            get => m_ReferenceResolution;
            set => m_ReferenceResolution = value;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            Handle();
        }

        protected virtual void Update() => Handle();

        /// <summary>With screen-size scaling, blends the width and height ratios (in log space) by matchWidthOrHeight.</summary>
        void Handle()
        {
            var canvas = GetComponent<Canvas>();
            if (canvas == null || !canvas.isRootCanvas)
            {
                return;
            }
            float s = m_ScaleFactor;
            // Only the blend of the width and height ratios by m_MatchWidthOrHeight is done here;
            // this stub has no counterpart to Unity's Expand and Shrink screen match modes.
            if (m_UiScaleMode == ScaleMode.ScaleWithScreenSize && m_ReferenceResolution.x > 0 && m_ReferenceResolution.y > 0)
            {
                float w = Mathf.Log(Screen.width / m_ReferenceResolution.x, 2);
                float h = Mathf.Log(Screen.height / m_ReferenceResolution.y, 2);
                s = Mathf.Pow(2, Mathf.Lerp(w, h, m_MatchWidthOrHeight));
            }
            canvas.scaleFactor = s;
            canvas.FitScreen();
        }
    }

    /// <summary>Finds the graphics of its canvas under a screen point: raycast targets whose rect holds it, topmost first.</summary>
    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : BaseRaycaster
    {
        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            var canvas = GetComponent<Canvas>();
            if (canvas == null || !canvas.isActiveAndEnabled)
            {
                return;
            }
            var root = canvas.rootCanvas;
            int order = canvas.overrideSorting || canvas == root ? canvas.sortingOrder : root.sortingOrder;
            var graphics = GetComponentsInChildren<Graphic>();
            // Depth here is the graphic's index in GetComponentsInChildren order, so later
            // siblings and deeper children rank higher, and the hits are appended unsorted; Unity
            // takes depth from the canvas renderer and sorts the hits with the highest depth
            // first.
            for (int depth = 0; depth < graphics.Length; depth++)
            {
                var g = graphics[depth];
                if (!g.raycastTarget || !g.isActiveAndEnabled || g.canvas != canvas || g.rectTransform == null || !Hits(g.transform, eventData.position))
                {
                    continue;
                }
                resultAppendList.Add(new RaycastResult
                {
                    gameObject = g.gameObject,
                    depth = depth,
                    sortingOrder = order
                });
            }
        }

        /// <summary>The point is in the rect and every mask above, and no CanvasGroup blocks raycasts.</summary>
        static bool Hits(Transform t, Vector2 point)
        {
            if (!RectTransformUtility.RectangleContainsScreenPoint((RectTransform)t, point) || !CanvasGroup.Allows(t, g => g.blocksRaycasts))
            {
                return false;
            }
            for (var p = t.parent; p != null; p = p.parent)
            {
                bool masked = p.GetComponents<Mask>().Any(m => m.isActiveAndEnabled) || p.GetComponents<RectMask2D>().Any(m => m.isActiveAndEnabled);
                if (masked && p is RectTransform rt && !RectTransformUtility.RectangleContainsScreenPoint(rt, point))
                {
                    return false;
                }
            }
            return true;
        }
    }

    /// <summary>Clips its children to its graphic's rect.</summary>
    [RequireComponent(typeof(RectTransform))]
    public class Mask : UIBehaviour
    {
    }

    /// <summary>Clips its children to its rect.</summary>
    [RequireComponent(typeof(RectTransform))]
    public class RectMask2D : UIBehaviour
    {
    }

    /// <summary>Gives the layout system a minimum, preferred and flexible size per axis.</summary>
    public interface ILayoutElement
    {
        void CalculateLayoutInputHorizontal();

        void CalculateLayoutInputVertical();

        float minWidth { get; }

        float preferredWidth { get; }

        float flexibleWidth { get; }

        float minHeight { get; }

        float preferredHeight { get; }

        float flexibleHeight { get; }

        int layoutPriority { get; }
    }

    /// <summary>The layout sizes of a rect, from its enabled layout elements (highest priority, then largest value).</summary>
    public static class LayoutUtility
    {
        public static float GetMinSize(RectTransform rect, int axis)
            => axis == 0 ? Get(rect, e => e.minWidth) : Get(rect, e => e.minHeight);

        public static float GetPreferredSize(RectTransform rect, int axis)
            => Mathf.Max(GetMinSize(rect, axis), axis == 0 ? Get(rect, e => e.preferredWidth) : Get(rect, e => e.preferredHeight));

        public static float GetFlexibleSize(RectTransform rect, int axis)
            => axis == 0 ? Get(rect, e => e.flexibleWidth) : Get(rect, e => e.flexibleHeight);

        static float Get(RectTransform rect, Func<ILayoutElement, float> property)
        {
            float value = 0;
            int priority = int.MinValue;
            foreach (var e in rect.GetComponents<ILayoutElement>())
            {
                float v = property(e);
                if ((e is Behaviour b && !b.isActiveAndEnabled) || v < 0)
                {
                    continue;
                }
                if (e.layoutPriority > priority)
                {
                    priority = e.layoutPriority;
                    value = v;
                }
                else if (e.layoutPriority == priority && v > value)
                {
                    value = v;
                }
            }
            return value;
        }
    }

    /// <summary>Base of the layout groups: padding, alignment, the active child rects and their summed sizes.</summary>
    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour, ILayoutElement
    {
        [SerializeField] protected RectOffset m_Padding = new RectOffset();
        [SerializeField] protected TextAnchor m_ChildAlignment = TextAnchor.UpperLeft;
        [NonSerialized] readonly List<RectTransform> children = new List<RectTransform>();
        [NonSerialized] Vector2 totalMin, totalPreferred, totalFlexible;

        public RectOffset padding
        {
            get => m_Padding;
            set => m_Padding = value;
        }

        protected RectTransform rectTransform => transform as RectTransform;

        protected List<RectTransform> rectChildren => children;

        /// <summary>Collects the active child rects.</summary>
        public virtual void CalculateLayoutInputHorizontal()
        {
            // Children marked to ignore layout, for example by a LayoutElement with ignoreLayout
            // set, are still collected here; Unity leaves them out of the group.
            children.Clear();
            foreach (Transform child in transform)
            {
                if (child is RectTransform rt && child.gameObject.activeInHierarchy)
                {
                    children.Add(rt);
                }
            }
        }

        public abstract void CalculateLayoutInputVertical();

        public abstract void SetLayoutHorizontal();

        public abstract void SetLayoutVertical();

        public virtual float minWidth => totalMin.x;

        public virtual float preferredWidth => totalPreferred.x;

        public virtual float flexibleWidth => totalFlexible.x;

        public virtual float minHeight => totalMin.y;

        public virtual float preferredHeight => totalPreferred.y;

        public virtual float flexibleHeight => totalFlexible.y;

        public virtual int layoutPriority => 0;

        protected float GetTotalMinSize(int axis) => totalMin[axis];

        protected float GetTotalPreferredSize(int axis) => totalPreferred[axis];

        protected float GetTotalFlexibleSize(int axis) => totalFlexible[axis];

        protected void SetLayoutInputForAxis(float totalMin, float totalPreferred, float totalFlexible, int axis)
        {
            this.totalMin[axis] = totalMin;
            this.totalPreferred[axis] = totalPreferred;
            this.totalFlexible[axis] = totalFlexible;
        }

        /// <summary>0, 0.5 or 1: where the alignment puts children along the axis.</summary>
        protected float GetAlignmentOnAxis(int axis) => (axis == 0 ? (int)m_ChildAlignment % 3 : (int)m_ChildAlignment / 3) * 0.5f;

        /// <summary>Where content of the given size starts on the axis, after the padding and the aligned surplus.</summary>
        protected float GetStartOffset(int axis, float requiredSpaceWithoutPadding)
        {
            float required = requiredSpaceWithoutPadding + (axis == 0 ? m_Padding.horizontal : m_Padding.vertical);
            float surplus = rectTransform.rect.size[axis] - required;
            return (axis == 0 ? m_Padding.left : m_Padding.top) + surplus * GetAlignmentOnAxis(axis);
        }
    }

    /// <summary>Base of the horizontal and vertical layout groups: spacing, child control and expansion, and the size sums.</summary>
    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        [SerializeField] protected float m_Spacing;
        [SerializeField] protected bool m_ChildForceExpandWidth = true;
        [SerializeField] protected bool m_ChildForceExpandHeight = true;
        [SerializeField] protected bool m_ChildControlWidth = true;
        [SerializeField] protected bool m_ChildControlHeight = true;

        public float spacing
        {
            get => m_Spacing;
            set => m_Spacing = value;
        }

        public bool childForceExpandWidth
        {
            get => m_ChildForceExpandWidth;
            set => m_ChildForceExpandWidth = value;
        }

        public bool childForceExpandHeight
        {
            get => m_ChildForceExpandHeight;
            set => m_ChildForceExpandHeight = value;
        }

        /// <summary>Sums the children's sizes on the stacking axis (with spacing), takes the largest on the other.</summary>
        protected void CalcAlongAxis(int axis, bool isVertical)
        {
            float pad = axis == 0 ? m_Padding.horizontal : m_Padding.vertical;
            bool control = axis == 0 ? m_ChildControlWidth : m_ChildControlHeight;
            bool expand = axis == 0 ? m_ChildForceExpandWidth : m_ChildForceExpandHeight;
            bool across = isVertical ^ (axis == 1);
            float min = pad, preferred = pad, flexible = 0;
            foreach (var child in rectChildren)
            {
                float cMin = control ? LayoutUtility.GetMinSize(child, axis) : child.sizeDelta[axis];
                float cPreferred = control ? LayoutUtility.GetPreferredSize(child, axis) : cMin;
                float cFlexible = control ? LayoutUtility.GetFlexibleSize(child, axis) : 0;
                if (expand)
                {
                    cFlexible = Mathf.Max(cFlexible, 1);
                }
                if (across)
                {
                    min = Mathf.Max(cMin + pad, min);
                    preferred = Mathf.Max(cPreferred + pad, preferred);
                    flexible = Mathf.Max(cFlexible, flexible);
                }
                else
                {
                    min += cMin + m_Spacing;
                    preferred += cPreferred + m_Spacing;
                    flexible += cFlexible;
                }
            }
            if (!across && rectChildren.Count > 0)
            {
                min -= m_Spacing;
                preferred -= m_Spacing;
            }
            SetLayoutInputForAxis(min, Mathf.Max(min, preferred), flexible, axis);
        }
    }

    /// <summary>Stacks its children from the top (sizes are summed; children are not moved: nothing is drawn).</summary>
    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        public override void CalculateLayoutInputHorizontal()
        {
            base.CalculateLayoutInputHorizontal();
            CalcAlongAxis(0, true);
        }

        public override void CalculateLayoutInputVertical() => CalcAlongAxis(1, true);

        /// <summary>
        /// Empty in this stub, so children keep their own x positions and widths; Unity's group
        /// sizes and places them on this axis.
        /// </summary>
        public override void SetLayoutHorizontal()
        {
        }

        /// <summary>
        /// Also empty, so nothing is stacked from the top and children keep their own heights;
        /// Unity sets each child's height and vertical position in turn, with spacing between them.
        /// </summary>
        public override void SetLayoutVertical()
        {
        }
    }
}
