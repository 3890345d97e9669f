// Stand-in for UnityEngine's 2D colliders (engine, not rebuilt): each shape in world space from its transform (position, rotation,
// lossy scale) and its offset, size, radius or points; answers point, overlap and bounds queries.
using System;
using System.Linq;

namespace UnityEngine
{
    public abstract partial class Collider2D
    {
        [SerializeField] bool m_IsTrigger;
        [SerializeField] Vector2 m_Offset;

        public bool isTrigger
        {
            get => m_IsTrigger;
            set => m_IsTrigger = value;
        }

        /// <summary>The rigidbody the collider moves with: on its object or a parent.</summary>
        public Rigidbody2D attachedRigidbody => gameObject.GetComponentInParent<Rigidbody2D>();

        /// <summary>The world-space box around the shape.</summary>
        public Bounds bounds
        {
            get
            {
                var b = WorldShape().Box;
                b.center = new Vector3(b.center.x, b.center.y, transform.position.z);
                return b;
            }
        }

        public bool OverlapPoint(Vector2 point) => isActiveAndEnabled && WorldShape().Overlaps(new Shape2D(new[] { point }, 0f));

        /// <summary>The shape in world space: a polygon (a single point for a circle) grown by a radius.</summary>
        internal abstract Shape2D WorldShape();

        internal Vector2 World(Vector2 local) => transform.TransformPoint(local + m_Offset);
    }

    /// <summary>A rectangle collider.</summary>
    public class BoxCollider2D : Collider2D
    {
        [SerializeField] Vector2 m_Size = Vector2.one;

        public Vector2 size
        {
            get => m_Size;
            set => m_Size = value;
        }

        internal override Shape2D WorldShape()
        {
            var h = m_Size * 0.5f;
            return new Shape2D(new[] { World(-h), World(new Vector2(h.x, -h.y)), World(h), World(new Vector2(-h.x, h.y)) }, 0f);
        }
    }

    /// <summary>A circle collider.</summary>
    public class CircleCollider2D : Collider2D
    {
        [SerializeField] float m_Radius = 0.5f;

        public float radius
        {
            get => m_Radius;
            set => m_Radius = value;
        }

        internal override Shape2D WorldShape()
        {
            var s = transform.lossyScale;
            return new Shape2D(new[] { World(Vector2.zero) }, m_Radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)));
        }
    }

    /// <summary>A polygon collider.</summary>
    public class PolygonCollider2D : Collider2D
    {
        [SerializeField] Vector2[] m_Points =
        {
            new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f)
        };

        public Vector2[] points
        {
            get => (Vector2[])m_Points.Clone();
            set => m_Points = (Vector2[])(value ?? new Vector2[0]).Clone();
        }

        internal override Shape2D WorldShape() => new Shape2D(m_Points.Select(World).ToArray(), 0f);
    }
}
