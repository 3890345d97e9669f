using UnityEngine;

namespace MimeDex.Extensions
{
    /// <summary>Editor drawing shapes built from Gizmos lines.</summary>
    public static class GizmosUtils
    {
        /// <summary>An axis-aligned rectangle of the given size around a centre.</summary>
        public static void DrawSquare(Vector3 center, Vector2 size)
        {
            var x = new Vector3(size.x / 2, 0);
            var y = new Vector3(0, size.y / 2);
            Gizmos.DrawLine(center - x - y, center + x - y);
            Gizmos.DrawLine(center + x - y, center + x + y);
            Gizmos.DrawLine(center + x + y, center - x + y);
            Gizmos.DrawLine(center - x + y, center - x - y);
        }
    }
}
