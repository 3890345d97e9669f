using System.Collections.Generic;
using UnityEngine;

namespace MimeDex.Extensions
{
    /// <summary>Splits a simple polygon into triangles by clipping its ears.</summary>
    public class Triangulator
    {
        private readonly Vector2[] points;

        public Triangulator(Vector2[] points)
        {
            this.points = points;
        }

        /// <summary>Vertex indices, three per triangle, wound clockwise (Unity's front face).</summary>
        public int[] Triangulate()
        {
            var triangles = new List<int>();
            var polygon = new List<int>();
            for (int i = 0; i < points.Length; i++) polygon.Add(i);
            if (SignedArea() < 0) polygon.Reverse();

            // The polygon is counter-clockwise from here; a vertex is cut off when its corner is
            // convex and no other vertex lies in its triangle. A polygon with no ear left stops.
            int v = 0, misses = 0;
            while (polygon.Count > 3 && misses < polygon.Count)
            {
                int count = polygon.Count;
                v %= count;
                int a = polygon[(v + count - 1) % count], b = polygon[v], c = polygon[(v + 1) % count];
                if (IsEar(a, b, c, polygon))
                {
                    triangles.AddRange(new[] { c, b, a });
                    polygon.RemoveAt(v);
                    misses = 0;
                }
                else
                {
                    v++;
                    misses++;
                }
            }
            if (polygon.Count == 3) triangles.AddRange(new[] { polygon[2], polygon[1], polygon[0] });
            return triangles.ToArray();
        }

        float SignedArea()
        {
            float area = 0;
            for (int i = 0, j = points.Length - 1; i < points.Length; j = i++)
            {
                area += points[j].x * points[i].y - points[i].x * points[j].y;
            }
            return area / 2;
        }

        bool IsEar(int a, int b, int c, List<int> polygon)
        {
            if (Cross(points[a], points[b], points[c]) <= 0) return false;
            foreach (int p in polygon)
            {
                if (p == a || p == b || p == c) continue;
                // A vertex on an edge of the triangle blocks it too.
                if (Cross(points[a], points[b], points[p]) >= 0 && Cross(points[b], points[c], points[p]) >= 0 && Cross(points[c], points[a], points[p]) >= 0) return false;
            }
            return true;
        }

        static float Cross(Vector2 o, Vector2 a, Vector2 b) => (a.x - o.x) * (b.y - o.y) - (a.y - o.y) * (b.x - o.x);
    }
}
