// Stand-in for UnityEngine's Vector2Int (engine, not rebuilt): 2D integer vector, e.g. a grid cell.
using System;

namespace UnityEngine
{
    /// <summary>2D integer vector.</summary>
    [Serializable]
    public struct Vector2Int : IEquatable<Vector2Int>
    {
        public int x;
        public int y;

        public Vector2Int(int x, int y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2Int zero => new Vector2Int(0, 0);

        public static Vector2Int operator +(Vector2Int a, Vector2Int b) { return new Vector2Int(a.x + b.x, a.y + b.y); }
        public static bool operator ==(Vector2Int a, Vector2Int b) { return a.x == b.x && a.y == b.y; }
        public static bool operator !=(Vector2Int a, Vector2Int b) { return !(a == b); }
        public static implicit operator Vector2(Vector2Int v) { return new Vector2(v.x, v.y); }

        public bool Equals(Vector2Int other) { return this == other; }
        public override bool Equals(object other) { return other is Vector2Int v && this == v; }
        public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2); }
        public override string ToString() { return $"({x}, {y})"; }
    }
}
