// Stand-in for DOTween's tweens and the hidden object that runs them (outside code, not served): time, delay, loops, eases, callbacks and safe mode.
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
    /// <summary>A tween: its time over loops, its ease and its callbacks; the driver advances it each frame.</summary>
    public abstract class Tween
    {
        public string stringId;
        public TweenCallback onKill;
        internal TweenCallback onComplete;
        internal object target;
        internal float duration;
        internal float delay;
        internal float elapsedDelay;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease easeType = Ease.OutQuad;
        internal AnimationCurve easeCurve;
        internal bool isRelative;
        internal bool isSpeedBased;
        internal bool autoKill = true;
        internal bool isPlaying = true;
        internal bool isBackwards;
        internal bool isComplete;
        internal bool startupDone;
        internal int completedLoops;
        internal readonly int createdFrame = Time.frameCount;

        /// <summary>False once killed.</summary>
        public bool active { get; internal set; } = true;

        /// <summary>True once it has started playing (after its delay).</summary>
        public bool playedOnce { get; private set; }

        /// <summary>The time inside the current loop.</summary>
        public float position { get; private set; }

        /// <summary>The time over all loops.</summary>
        public float fullPosition { get; private set; }

        /// <summary>Reads the start value (and works out relative ends and speed-based durations).</summary>
        internal abstract void Startup();

        /// <summary>Sets the target to the value at the given eased fraction.</summary>
        internal abstract void Apply(float eased);

        internal void Tick(float dt)
        {
            if (!isPlaying)
            {
                return;
            }
            if (target is Object o && o == null)
            {
                Kill(false);
                return;
            }
            if (elapsedDelay < delay)
            {
                elapsedDelay += dt;
                if (elapsedDelay < delay)
                {
                    return;
                }
                dt = elapsedDelay - delay;
                elapsedDelay = delay;
            }
            Start();
            playedOnce = true;
            Goto(fullPosition + (isBackwards ? -dt : dt));
        }

        void Start()
        {
            if (!startupDone)
            {
                startupDone = true;
                Startup();
            }
        }

        /// <summary>Moves to a time over all loops, applies the value and raises completion.</summary>
        internal void Goto(float full)
        {
            float total = loops < 0 ? float.PositiveInfinity : duration * loops;
            fullPosition = Mathf.Clamp(full, 0f, total);
            bool end = loops >= 0 && fullPosition >= total;
            completedLoops = end ? loops : duration > 0 ? (int)(fullPosition / duration) : 0;
            position = end ? duration : fullPosition - completedLoops * duration;
            int loop = end ? loops - 1 : completedLoops;
            float t = duration > 0 ? position / duration : 1f;
            if (loopType == LoopType.Yoyo && loop % 2 == 1)
            {
                t = 1f - t;
            }
            Apply(EaseValue(t));
            if (!end)
            {
                isComplete = false;
            }
            if (isBackwards && fullPosition <= 0)
            {
                isPlaying = false;
            }
            else if (!isBackwards && end && !isComplete)
            {
                isComplete = true;
                isPlaying = false;
                onComplete?.Invoke();
                if (autoKill)
                {
                    Kill(false);
                }
            }
        }

        float EaseValue(float t)
        {
            if (easeCurve != null)
            {
                return easeCurve.Evaluate(t * (easeCurve.length > 0 ? easeCurve[easeCurve.length - 1].time : 1f));
            }
            return Easing.Evaluate(easeType, t);
        }

        internal void Kill(bool complete)
        {
            if (!active)
            {
                return;
            }
            if (complete && !isComplete && loops >= 0)
            {
                Start();
                isBackwards = false;
                Goto(duration * loops);
            }
            if (!active)
            {
                return;
            }
            active = false;
            isPlaying = false;
            DOTweenComponent.Tweens.Remove(this);
            onKill?.Invoke();
        }

        internal void Restart()
        {
            if (!active)
            {
                return;
            }
            isBackwards = false;
            isComplete = false;
            elapsedDelay = 0f;
            if (startupDone)
            {
                Goto(0f);
            }
            isPlaying = true;
        }

        internal void PlayBackwards()
        {
            if (active && fullPosition > 0)
            {
                isBackwards = true;
                isComplete = false;
                isPlaying = true;
            }
        }
    }

    /// <summary>A tween of one value.</summary>
    public abstract class Tweener : Tween
    {
        /// <summary>Makes it run from the given end to the current value, and sets the target there now.</summary>
        internal abstract void SetFrom();
    }

    /// <summary>The eases' formulas, on a fraction from 0 to 1.</summary>
    static class Easing
    {
        const float Back = 1.70158f;
        const float Back2 = Back * 1.525f;

        internal static float Evaluate(Ease ease, float t)
        {
            if (ease >= Ease.InQuad && ease <= Ease.InOutQuint)
            {
                int n = ease - Ease.InQuad;
                float p = 2 + n / 3;
                switch (n % 3)
                {
                    case 0:
                        return Mathf.Pow(t, p);
                    case 1:
                        return 1 - Mathf.Pow(1 - t, p);
                    default:
                        return t < 0.5f ? Mathf.Pow(2, p - 1) * Mathf.Pow(t, p) : 1 - Mathf.Pow(2 - 2 * t, p) / 2;
                }
            }
            switch (ease)
            {
                case Ease.Linear:
                    return t;
                case Ease.InSine:
                    return 1 - Mathf.Cos(t * Mathf.PI / 2);
                case Ease.OutSine:
                    return Mathf.Sin(t * Mathf.PI / 2);
                case Ease.InOutSine:
                    return (1 - Mathf.Cos(Mathf.PI * t)) / 2;
                case Ease.InExpo:
                    return t <= 0 ? 0 : Mathf.Pow(2, 10 * t - 10);
                case Ease.OutExpo:
                    return t >= 1 ? 1 : 1 - Mathf.Pow(2, -10 * t);
                case Ease.InOutExpo:
                    return t <= 0 ? 0 : t >= 1 ? 1 : t < 0.5f ? Mathf.Pow(2, 20 * t - 10) / 2 : (2 - Mathf.Pow(2, 10 - 20 * t)) / 2;
                case Ease.InCirc:
                    return 1 - Mathf.Sqrt(1 - t * t);
                case Ease.OutCirc:
                    return Mathf.Sqrt(1 - (t - 1) * (t - 1));
                case Ease.InOutCirc:
                    return t < 0.5f ? (1 - Mathf.Sqrt(1 - 4 * t * t)) / 2 : (Mathf.Sqrt(1 - (2 - 2 * t) * (2 - 2 * t)) + 1) / 2;
                case Ease.InElastic:
                    return t <= 0 || t >= 1 ? t : -Mathf.Pow(2, 10 * t - 10) * Mathf.Sin((t * 10 - 10.75f) * (2 * Mathf.PI / 3));
                case Ease.OutElastic:
                    return t <= 0 || t >= 1 ? t : Mathf.Pow(2, -10 * t) * Mathf.Sin((t * 10 - 0.75f) * (2 * Mathf.PI / 3)) + 1;
                case Ease.InOutElastic:
                    if (t <= 0 || t >= 1)
                    {
                        return t;
                    }
                    float s = Mathf.Sin((20 * t - 11.125f) * (2 * Mathf.PI / 4.5f));
                    return t < 0.5f ? -Mathf.Pow(2, 20 * t - 10) * s / 2 : Mathf.Pow(2, 10 - 20 * t) * s / 2 + 1;
                case Ease.InBack:
                    return (Back + 1) * t * t * t - Back * t * t;
                case Ease.OutBack:
                    return 1 + (Back + 1) * Mathf.Pow(t - 1, 3) + Back * (t - 1) * (t - 1);
                case Ease.InOutBack:
                    return t < 0.5f
                        ? 4 * t * t * ((Back2 + 1) * 2 * t - Back2) / 2
                        : ((2 * t - 2) * (2 * t - 2) * ((Back2 + 1) * (2 * t - 2) + Back2) + 2) / 2;
                case Ease.InBounce:
                    return 1 - OutBounce(1 - t);
                case Ease.OutBounce:
                    return OutBounce(t);
                case Ease.InOutBounce:
                    return t < 0.5f ? (1 - OutBounce(1 - 2 * t)) / 2 : (1 + OutBounce(2 * t - 1)) / 2;
                // Any ease not handled above, such as DOTween's flash eases, gives OutQuad in this
                // stub, unlike DOTween, which has its own curves for them.
                default:
                    return Evaluate(Ease.OutQuad, t);
            }
        }

        static float OutBounce(float t)
        {
            const float n = 7.5625f, d = 2.75f;
            if (t < 1 / d)
            {
                return n * t * t;
            }
            if (t < 2 / d)
            {
                t -= 1.5f / d;
                return n * t * t + 0.75f;
            }
            if (t < 2.5f / d)
            {
                t -= 2.25f / d;
                return n * t * t + 0.9375f;
            }
            t -= 2.625f / d;
            return n * t * t + 0.984375f;
        }
    }
}

namespace DG.Tweening.Core
{
    /// <summary>Reads a tweened value.</summary>
    public delegate T DOGetter<out T>();

    /// <summary>Writes a tweened value.</summary>
    public delegate void DOSetter<in T>(T pNewValue);

    /// <summary>A tween of a value of type T1 toward an end of type T2.</summary>
    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
    {
        readonly DOGetter<T1> getter;
        readonly DOSetter<T1> setter;
        readonly Plugin<T1, T2> plugin;
        T1 startValue;
        T2 endValue;

        internal TweenerCore(DOGetter<T1> getter, DOSetter<T1> setter, T2 endValue, float duration, Plugin<T1, T2> plugin)
        {
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.duration = duration;
            this.plugin = plugin;
            DOTweenComponent.Add(this);
        }

        internal override void Startup()
        {
            startValue = getter();
            if (isRelative)
            {
                endValue = plugin.Add(startValue, endValue);
            }
            if (isSpeedBased)
            {
                duration = duration > 0 ? plugin.Distance(startValue, endValue) / duration : 0f;
            }
        }

        internal override void Apply(float eased) => setter(plugin.Evaluate(startValue, endValue, eased));

        internal override void SetFrom()
        {
            if (getter() is T2 current && endValue is T1 from)
            {
                endValue = current;
                setter(from);
            }
        }
    }

    /// <summary>The maths of one kind of tween: the value at a fraction, a relative end, and a distance for speed.</summary>
    sealed class Plugin<T1, T2>
    {
        internal Func<T1, T2, float, T1> Evaluate;
        internal Func<T1, T2, T2> Add;
        internal Func<T1, T2, float> Distance;
    }

    /// <summary>The plugins of the tweened value types.</summary>
    static class TweenPlugins
    {
        internal static readonly Plugin<float, float> Float = new Plugin<float, float>
        {
            Evaluate = (a, b, t) => a + (b - a) * t,
            Add = (a, b) => a + b,
            Distance = (a, b) => Mathf.Abs(b - a)
        };

        internal static readonly Plugin<int, int> Int = new Plugin<int, int>
        {
            Evaluate = (a, b, t) => (int)Math.Round(a + (b - a) * (double)t),
            Add = (a, b) => a + b,
            Distance = (a, b) => Math.Abs(b - a)
        };

        internal static readonly Plugin<Vector2, Vector2> Vector2 = new Plugin<Vector2, Vector2>
        {
            Evaluate = (a, b, t) => a + (b - a) * t,
            Add = (a, b) => a + b,
            Distance = (a, b) => (b - a).magnitude
        };

        internal static readonly Plugin<Vector3, Vector3> Vector3 = new Plugin<Vector3, Vector3>
        {
            Evaluate = (a, b, t) => a + (b - a) * t,
            Add = (a, b) => a + b,
            Distance = (a, b) => (b - a).magnitude
        };

        internal static readonly Plugin<Vector4, Vector4> Vector4 = new Plugin<Vector4, Vector4>
        {
            Evaluate = (a, b, t) => a + (b - a) * t,
            Add = (a, b) => a + b,
            Distance = (a, b) => (b - a).magnitude
        };

        internal static readonly Plugin<Color, Color> Color = new Plugin<Color, Color>
        {
            Evaluate = (a, b, t) => a + (b - a) * t,
            Add = (a, b) => a + b,
            Distance = (a, b) => Mathf.Sqrt((b.r - a.r) * (b.r - a.r) + (b.g - a.g) * (b.g - a.g) + (b.b - a.b) * (b.b - a.b) + (b.a - a.a) * (b.a - a.a))
        };

        /// <summary>A rotation to Euler angles: Fast takes the shortest way per axis, LocalAxisAdd turns by them about the local axes.</summary>
        internal static Plugin<Quaternion, Vector3> Rotate(RotateMode mode) => new Plugin<Quaternion, Vector3>
        {
            Evaluate = mode == RotateMode.LocalAxisAdd
                ? (q, e, t) => q * Quaternion.Euler(e * t)
                : (q, e, t) =>
                {
                    var s = q.eulerAngles;
                    return Quaternion.Euler(s + new Vector3(DeltaAngle(s.x, e.x), DeltaAngle(s.y, e.y), DeltaAngle(s.z, e.z)) * t);
                },
            Add = (q, e) => q.eulerAngles + e,
            Distance = (q, e) => e.magnitude
        };

        static float DeltaAngle(float from, float to)
        {
            float d = Mathf.Repeat(to - from, 360f);
            return d > 180f ? d - 360f : d;
        }

        /// <summary>Offsets from the start through random points, each turned from the last by 180 degrees give or take randomness, shrinking when fadeOut, back to zero at the end.</summary>
        internal static Plugin<Vector3, Vector3> Shake(float duration, Vector3 strength, int vibrato, float randomness, bool fadeOut)
        {
            int count = Math.Max(2, (int)(vibrato * duration));
            var points = new Vector3[count + 1];
            float angle = UnityEngine.Random.Range(0f, 360f);
            for (int i = 0; i < count; i++)
            {
                float size = fadeOut ? 1f - (float)i / count : 1f;
                float rad = angle * Mathf.Deg2Rad;
                var dir = new Vector3(Mathf.Cos(rad), Mathf.Sin(rad), UnityEngine.Random.Range(-1f, 1f));
                points[i] = UnityEngine.Vector3.Scale(dir, strength) * size;
                angle += 180f + UnityEngine.Random.Range(-randomness, randomness);
            }
            return new Plugin<Vector3, Vector3>
            {
                Evaluate = (start, s, t) =>
                {
                    float f = Mathf.Clamp01(t) * (count + 1);
                    int i = Math.Min((int)f, count);
                    var from = i == 0 ? UnityEngine.Vector3.zero : points[i - 1];
                    return start + from + (points[i] - from) * (f - i);
                },
                Add = (start, s) => s,
                Distance = (start, s) => s.magnitude
            };
        }
    }

    /// <summary>The hidden object that advances the tweens each frame and runs their waits; made again once destroyed, dropping the old tweens.</summary>
    sealed class DOTweenComponent : MonoBehaviour
    {
        static DOTweenComponent driver;
        static readonly List<Tween> tweens = new List<Tween>();

        /// <summary>The live tweens; those of a destroyed driver are dropped (and no longer active).</summary>
        internal static List<Tween> Tweens
        {
            get
            {
                if (!ReferenceEquals(driver, null) && driver == null)
                {
                    driver = null;
                    tweens.ForEach(t => t.active = false);
                    tweens.Clear();
                }
                return tweens;
            }
        }

        internal static DOTweenComponent Driver
        {
            get
            {
                _ = Tweens;
                if (driver == null)
                {
                    var go = new GameObject("[DOTween]");
                    go.hideFlags = HideFlags.HideAndDontSave;
                    DontDestroyOnLoad(go);
                    driver = go.AddComponent<DOTweenComponent>();
                }
                return driver;
            }
        }

        internal static void Add(Tween tween)
        {
            _ = Driver;
            tweens.Add(tween);
        }

        internal static IEnumerator WaitForCompletion(Tween t)
        {
            while (t.active && !t.isComplete && !(t.isBackwards && t.fullPosition <= 0))
            {
                yield return null;
            }
        }

        void Update()
        {
            foreach (var t in tweens.ToArray())
            {
                if (!t.active || t.createdFrame == Time.frameCount)
                {
                    continue;
                }
                try
                {
                    t.Tick(Time.deltaTime);
                }
                catch (Exception e)
                {
                    Debug.LogWarning($"DOTween safe mode: a tween failed and is killed: {e.Message}");
                    t.Kill(false);
                }
            }
            tweens.RemoveAll(t => !t.active);
        }
    }
}
