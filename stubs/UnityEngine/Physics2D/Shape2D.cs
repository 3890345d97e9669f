// Stand-in for the geometry of Unity's 2D physics (engine, not rebuilt): distances and overlaps between polygons grown by a radius.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>A world-space polygon (two points: a segment, one point: a circle's centre) grown by a radius.</summary>
    internal readonly struct Shape2D
    {
        public readonly Vector2[] points;
        public readonly float radius;

        public Shape2D(Vector2[] points, float radius)
        {
            this.points = points;
            this.radius = radius;
        }

        public bool Overlaps(Shape2D other) => Distance(points, other.points) <= radius + other.radius + 1e-5f;

        /// <summary>The axis-aligned box around the shape (z zero).</summary>
        public Bounds Box
        {
            get
            {
                var b = new Bounds();
                if (points.Length > 0)
                {
                    b.SetMinMax(new Vector3(points.Min(p => p.x) - radius, points.Min(p => p.y) - radius, 0f),
                        new Vector3(points.Max(p => p.x) + radius, points.Max(p => p.y) + radius, 0f));
                }
                return b;
            }
        }

        /// <summary>This shape moved along a direction: the convex hull of its start and end.</summary>
        public Shape2D Swept(Vector2 delta) => new Shape2D(Hull(points.Concat(points.Select(p => p + delta)).ToList()), radius);

        /// <summary>The distance between two polygons, zero when they touch or one holds the other.</summary>
        static float Distance(Vector2[] a, Vector2[] b)
        {
            if (a.Length == 0 || b.Length == 0)
            {
                return float.PositiveInfinity;
            }
            if (a.Any(p => Inside(p, b)) || b.Any(p => Inside(p, a)))
            {
                return 0f;
            }
            float best = float.PositiveInfinity;
            foreach (var (a1, a2) in Edges(a))
            {
                foreach (var (b1, b2) in Edges(b))
                {
                    best = Math.Min(best, SegmentDistance(a1, a2, b1, b2));
                }
            }
            return best;
        }

        static IEnumerable<(Vector2, Vector2)> Edges(Vector2[] p)
        {
            if (p.Length < 3)
            {
                yield return (p[0], p[p.Length - 1]);
                yield break;
            }
            for (int i = 0; i < p.Length; i++)
            {
                yield return (p[i], p[(i + 1) % p.Length]);
            }
        }

        static bool Inside(Vector2 q, Vector2[] poly)
        {
            bool inside = false;
            for (int i = 0, j = poly.Length - 1; poly.Length >= 3 && i < poly.Length; j = i++)
            {
                if ((poly[i].y > q.y) != (poly[j].y > q.y)
                    && q.x < (poly[j].x - poly[i].x) * (q.y - poly[i].y) / (poly[j].y - poly[i].y) + poly[i].x)
                {
                    inside = !inside;
                }
            }
            return inside;
        }

        static float Cross(Vector2 a, Vector2 b) => a.x * b.y - a.y * b.x;

        static float SegmentDistance(Vector2 a1, Vector2 a2, Vector2 b1, Vector2 b2)
        {
            float d1 = Cross(a2 - a1, b1 - a1), d2 = Cross(a2 - a1, b2 - a1), d3 = Cross(b2 - b1, a1 - b1), d4 = Cross(b2 - b1, a2 - b1);
            if (((d1 > 0 && d2 < 0) || (d1 < 0 && d2 > 0)) && ((d3 > 0 && d4 < 0) || (d3 < 0 && d4 > 0)))
            {
                return 0f;
            }
            return Math.Min(Math.Min(PointDistance(a1, b1, b2), PointDistance(a2, b1, b2)), Math.Min(PointDistance(b1, a1, a2), PointDistance(b2, a1, a2)));
        }

        static float PointDistance(Vector2 p, Vector2 a, Vector2 b)
        {
            var ab = b - a;
            float t = ab.sqrMagnitude == 0 ? 0 : Mathf.Clamp01(Vector2.Dot(p - a, ab) / ab.sqrMagnitude);
            return (a + ab * t - p).magnitude;
        }

        /// <summary>The convex hull (monotone chain) of a set of points.</summary>
        static Vector2[] Hull(List<Vector2> pts)
        {
            pts = pts.OrderBy(p => p.x).ThenBy(p => p.y).ToList();
            if (pts.Count < 3)
            {
                return pts.ToArray();
            }
            var hull = new List<Vector2>();
            for (int pass = 0; pass < 2; pass++)
            {
                int start = hull.Count;
                foreach (var p in pts)
                {
                    while (hull.Count >= start + 2 && Cross(hull[hull.Count - 1] - hull[hull.Count - 2], p - hull[hull.Count - 2]) <= 0)
                    {
                        hull.RemoveAt(hull.Count - 1);
                    }
                    hull.Add(p);
                }
                hull.RemoveAt(hull.Count - 1);
                pts.Reverse();
            }
            return hull.Count > 0 ? hull.ToArray() : new[] { pts[0] };
        }
    }
}
