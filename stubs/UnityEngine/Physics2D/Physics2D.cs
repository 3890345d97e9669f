// Stand-in for UnityEngine's Physics2D, RaycastHit2D and LayerMask (engine, not rebuilt): point, ray and box-cast queries against
// the enabled colliders of active objects, honouring layer masks and queriesHitTriggers; layer names get numbers on first use.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>Global 2D physics settings and queries.</summary>
    public static class Physics2D
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        public const int AllLayers = -1;

        static readonly HashSet<(int, int)> ignored = new HashSet<(int, int)>();

        public static Vector2 gravity { get; set; } = new Vector2(0f, -9.81f);

        public static int positionIterations { get; set; } = 3;

        public static int velocityIterations { get; set; } = 8;

        public static bool queriesHitTriggers { get; set; } = true;

        public static void IgnoreCollision(Collider2D collider1, Collider2D collider2, bool ignore = true)
        {
            int a = collider1.GetInstanceID(), b = collider2.GetInstanceID();
            if (ignore)
            {
                ignored.Add((a, b));
                ignored.Add((b, a));
            }
            else
            {
                ignored.Remove((a, b));
                ignored.Remove((b, a));
            }
        }

        public static bool GetIgnoreCollision(Collider2D collider1, Collider2D collider2) => ignored.Contains((collider1.GetInstanceID(), collider2.GetInstanceID()));

        /// <summary>The collider with the lowest z that holds the point.</summary>
        public static Collider2D OverlapPoint(Vector2 point, int layerMask = DefaultRaycastLayers)
            => Colliders(layerMask, queriesHitTriggers).Where(c => c.OverlapPoint(point)).OrderBy(c => c.transform.position.z).FirstOrDefault();

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
            => Cast(new Shape2D(new[] { origin }, 0f), direction, distance, layerMask);

        public static RaycastHit2D BoxCast(Vector2 origin, Vector2 size, float angle, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            var rot = Quaternion.Euler(0f, 0f, angle);
            var h = size * 0.5f;
            var corners = new[] { -h, new Vector2(h.x, -h.y), h, new Vector2(-h.x, h.y) }.Select(c => origin + (Vector2)(rot * c)).ToArray();
            return Cast(new Shape2D(corners, 0f), direction, distance, layerMask);
        }

        /// <summary>The first collider, nearest along the ray, whose plane point (at the collider's z) lies in its shape.</summary>
        public static RaycastHit2D GetRayIntersection(Ray ray, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            var best = new RaycastHit2D();
            foreach (var c in Colliders(layerMask, queriesHitTriggers))
            {
                if (ray.direction.z == 0f)
                {
                    continue;
                }
                float d = (c.transform.position.z - ray.origin.z) / ray.direction.z;
                var p = ray.GetPoint(d);
                if (d >= 0f && d <= distance && (best.collider == null || d < best.distance) && c.OverlapPoint(p))
                {
                    best = new RaycastHit2D(c, p, d);
                }
            }
            return best;
        }

        /// <summary>Moves a shape along a direction and reports the first collider it meets, the distance found by bisection.</summary>
        static RaycastHit2D Cast(Shape2D shape, Vector2 direction, float distance, int layerMask)
        {
            direction = direction.normalized;
            distance = Math.Min(distance, 1e6f);
            var best = new RaycastHit2D();
            foreach (var c in Colliders(layerMask, queriesHitTriggers))
            {
                var target = c.WorldShape();
                if (!shape.Swept(direction * distance).Overlaps(target))
                {
                    continue;
                }
                float lo = 0f, hi = distance;
                if (!shape.Overlaps(target))
                {
                    for (int i = 0; i < 40; i++)
                    {
                        float mid = (lo + hi) * 0.5f;
                        if (shape.Swept(direction * mid).Overlaps(target))
                        {
                            hi = mid;
                        }
                        else
                        {
                            lo = mid;
                        }
                    }
                }
                else
                {
                    hi = 0f;
                }
                if (best.collider == null || hi < best.distance || (hi == best.distance && c.transform.position.z < best.transform.position.z))
                {
                    var centre = shape.points.Aggregate(Vector2.zero, (s, p) => s + p) / shape.points.Length;
                    // The hit point is the centre of the cast shape where it first touches the
                    // collider. For a box cast that is the box's centre, where Unity gives the
                    // contact point on the collider's surface and reports the centre as centroid.
                    // For a ray the centre is the ray's own point at the hit, so the two agree.
                    best = new RaycastHit2D(c, centre + direction * hi, hi);
                }
            }
            return best;
        }

        /// <summary>The enabled colliders of active objects on the mask's layers.</summary>
        internal static IEnumerable<Collider2D> Colliders(int layerMask, bool triggers)
        {
            foreach (var go in EngineLoop.LiveObjects())
            {
                if (!go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0)
                {
                    continue;
                }
                foreach (var c in go.GetComponents<Collider2D>())
                {
                    if (c.enabled && (triggers || !c.isTrigger))
                    {
                        yield return c;
                    }
                }
            }
        }
    }

    /// <summary>What a 2D query hit; converts to true when it hit something.</summary>
    public struct RaycastHit2D
    {
        internal RaycastHit2D(Collider2D collider, Vector2 point, float distance)
        {
            this.collider = collider;
            this.point = point;
            this.distance = distance;
        }

        public Collider2D collider { get; }

        public Vector2 point { get; }

        public float distance { get; }

        public Transform transform => collider != null ? collider.transform : null;

        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    /// <summary>A set of layers as bits; layer names other than Unity's built-in ones get the next free number on first use.</summary>
    [Serializable]
    public struct LayerMask
    {
        static readonly List<string> names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };

        [SerializeField] int m_Mask;

        public int value
        {
            get => m_Mask;
            set => m_Mask = value;
        }

        public static implicit operator LayerMask(int mask) => new LayerMask { m_Mask = mask };

        /// <summary>
        /// A name not yet in the list is appended and given the next index, so the first such name
        /// gets 8. Unity instead returns -1 for a layer not set up in the project. Here -1 comes
        /// only for a null or empty name, or once all 32 slots are used.
        /// </summary>
        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName))
            {
                return -1;
            }
            if (!names.Contains(layerName) && names.Count < 32)
            {
                names.Add(layerName);
            }
            return names.IndexOf(layerName);
        }

        /// <summary>
        /// Because NameToLayer assigns unknown names, they add bits here too: on a fresh list
        /// GetMask("Default", "Enemy") gives 1 | 256 = 257, where Unity leaves out names it does
        /// not know.
        /// </summary>
        public static int GetMask(params string[] layerNames) => layerNames.Select(NameToLayer).Where(l => l >= 0).Aggregate(0, (m, l) => m | (1 << l));
    }
}
