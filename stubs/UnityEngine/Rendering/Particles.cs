// Stand-in for UnityEngine's ParticleSystem and its parts (engine, not rebuilt): it keeps its modules' settings, whether it plays (from
// Play, or on awake, until Stop), and the particles set on it; while playing, the particles it emits fly straight along its x axis to
// the first collider there, at once (the only simulation).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>Which trigger event's particles to read.</summary>
    public enum ParticleSystemTriggerEventType
    {
        Inside = 0,
        Outside = 1,
        Enter = 2,
        Exit = 3
    }

    /// <summary>Emits particles (kept as plain state).</summary>
    public class ParticleSystem : Component
    {
        [SerializeField] MainModule m_Main = new MainModule();
        [SerializeField] EmissionModule m_Emission = new EmissionModule();
        [SerializeField] ShapeModule m_Shape = new ShapeModule();
        [NonSerialized] List<Particle> particles = new List<Particle>();
        [NonSerialized] readonly Dictionary<GameObject, int> hits = new Dictionary<GameObject, int>();
        [NonSerialized] float unemitted;

        public MainModule main => m_Main;

        public EmissionModule emission => m_Emission;

        public ShapeModule shape => m_Shape;

        public bool isPlaying { get; private set; }

        public int particleCount => particles.Count;

        internal override void OnEngineAwake()
        {
            isPlaying = m_Main.playOnAwake;
        }

        public void Play() => Play(true);

        public void Play(bool withChildren) => ForEach(withChildren, p => p.isPlaying = true);

        public void Stop() => Stop(true);

        public void Stop(bool withChildren) => ForEach(withChildren, p => p.isPlaying = false);

        public void Clear() => Clear(true);

        public void Clear(bool withChildren) => ForEach(withChildren, p => p.particles.Clear());

        void ForEach(bool withChildren, Action<ParticleSystem> action)
        {
            foreach (var p in withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this })
            {
                action(p);
            }
        }

        public int GetParticles(Particle[] result)
        {
            int n = Math.Min(result.Length, particles.Count);
            particles.CopyTo(0, result, 0, n);
            return n;
        }

        public void SetParticles(Particle[] items, int size) => particles = items.Take(size).ToList();

        /// <summary>One physics step: the particles emitted in it hit the first collider along the x axis, which is told so, as the system is.</summary>
        internal void Collide(float deltaTime)
        {
            hits.Clear();
            unemitted += isPlaying ? m_Emission.rateOverTime.constant * deltaTime : 0f;
            int count = (int)unemitted;
            unemitted -= count;
            var hit = count > 0 ? Physics2D.Raycast(transform.position, transform.right) : default;
            if (hit)
            {
                hits[hit.collider.gameObject] = count;
                hit.collider.gameObject.SendMessage("OnParticleCollision", gameObject, SendMessageOptions.DontRequireReceiver);
                SendMessage("OnParticleCollision", hit.collider.gameObject, SendMessageOptions.DontRequireReceiver);
            }
        }

        internal int HitsOn(GameObject go) => hits.TryGetValue(go, out var count) ? count : 0;

        public int GetTriggerParticles(ParticleSystemTriggerEventType type, List<Particle> result)
        {
            result.Clear();
            return 0;
        }

        public void SetTriggerParticles(ParticleSystemTriggerEventType type, List<Particle> items)
        {
        }

        /// <summary>A value that may vary; here its constant.</summary>
        [Serializable]
        public struct MinMaxCurve
        {
            public MinMaxCurve(float constant)
            {
                this.constant = constant;
            }

            public float constant { get; set; }

            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        /// <summary>The main settings.</summary>
        [Serializable]
        public class MainModule
        {
            public bool playOnAwake { get; set; } = true;

            public bool prewarm { get; set; }
        }

        /// <summary>How many particles are emitted.</summary>
        [Serializable]
        public class EmissionModule
        {
            public MinMaxCurve rateOverTime { get; set; } = 10f;
        }

        /// <summary>The shape particles are emitted from.</summary>
        [Serializable]
        public class ShapeModule
        {
            public float radius { get; set; } = 1f;

            public Vector3 position { get; set; }

            public Vector3 rotation { get; set; }
        }

        /// <summary>One particle.</summary>
        public struct Particle
        {
            public Vector3 velocity { get; set; }

            public float remainingLifetime { get; set; }
        }
    }

    /// <summary>Draws a particle system.</summary>
    public class ParticleSystemRenderer : Renderer
    {
    }

    /// <summary>Where a particle hit a collider.</summary>
    public struct ParticleCollisionEvent
    {
    }

    /// <summary>Reads the collisions of a particle system with an object in the last physics step.</summary>
    public static class ParticlePhysicsExtensions
    {
        public static int GetCollisionEvents(this ParticleSystem ps, GameObject go, List<ParticleCollisionEvent> collisionEvents)
        {
            collisionEvents.Clear();
            collisionEvents.AddRange(Enumerable.Repeat(new ParticleCollisionEvent(), ps.HitsOn(go)));
            return collisionEvents.Count;
        }
    }
}
