using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI.Utils
{
    /// <summary>
    /// Draws a line through the pushed points with one stretched UI image per segment, under this
    /// RectTransform.
    /// </summary>
    public class ImageLineRenderer : MonoBehaviour, ILineDrawer
    {
        [SerializeField] protected Sprite sprite;
        [SerializeField] protected Sprite endSprite;
        [SerializeField] protected Color color = Color.white;
        [SerializeField] protected float width = 8f;
        [SerializeField] protected float animationTime = 0.15f;

        /// <summary>Each point with the segment that reaches it (none for the first point and after a jump).</summary>
        private readonly List<KeyValuePair<Vector2, Image>> points = new List<KeyValuePair<Vector2, Image>>();

        /// <summary>While set, pushed segments are drawn as line ends (with endSprite).</summary>
        public bool IsEnd { get; set; }

        public void Push(Vector2 position, bool animate = true)
        {
            var segment = points.Count > 0 ? CreateSegment(points[points.Count - 1].Key, position, animate) : null;
            points.Add(new KeyValuePair<Vector2, Image>(position, segment));
        }

        /// <summary>Moves the line's end to a point without drawing; a Pop takes the jump back.</summary>
        public void MoveCursor(Vector2 position)
        {
            points.Add(new KeyValuePair<Vector2, Image>(position, null));
        }

        public void Pop(bool animate = true)
        {
            if (points.Count == 0) return;
            var segment = points[points.Count - 1].Value;
            points.RemoveAt(points.Count - 1);
            if (segment == null) return;
            DOTween.Kill(segment.rectTransform);
            if (!animate)
            {
                Destroy(segment.gameObject);
                return;
            }
            var rect = segment.rectTransform;
            DOTween.To(() => rect.sizeDelta.x, x => rect.sizeDelta = new Vector2(x, width), 0f, animationTime)
                .OnComplete(() => Destroy(segment.gameObject));
        }

        public void Clear()
        {
            foreach (var point in points)
            {
                if (point.Value != null) Destroy(point.Value.gameObject);
            }
            points.Clear();
        }

        Image CreateSegment(Vector2 from, Vector2 to, bool animate)
        {
            var go = new GameObject("Segment");
            var rect = go.AddComponent<RectTransform>();
            rect.SetParent(transform, false);
            var image = go.AddComponent<Image>();
            image.sprite = IsEnd && endSprite != null ? endSprite : sprite;
            image.color = color;

            // The image starts at from, pivoted on its left edge, and is turned toward to.
            var delta = to - from;
            rect.pivot = new Vector2(0f, 0.5f);
            rect.anchoredPosition = from;
            rect.localEulerAngles = new Vector3(0f, 0f, Mathf.Atan2(delta.y, delta.x) * Mathf.Rad2Deg);
            rect.sizeDelta = new Vector2(animate ? 0f : delta.magnitude, width);
            if (animate)
            {
                DOTween.To(() => rect.sizeDelta.x, x => rect.sizeDelta = new Vector2(x, width), delta.magnitude, animationTime);
            }
            return image;
        }
    }
}
