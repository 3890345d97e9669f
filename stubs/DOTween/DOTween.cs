// Stand-in for DOTween's entry point and enums (outside code, not served): tweens of values made from a getter and a setter, shakes, and killing by target or id.
using System.Linq;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>Called by a tween on one of its events.</summary>
    public delegate void TweenCallback();

    /// <summary>The easing curves, numbered as in DOTween (event scripts give them by number).</summary>
    public enum Ease
    {
        Unset,
        Linear,
        InSine,
        OutSine,
        InOutSine,
        InQuad,
        OutQuad,
        InOutQuad,
        InCubic,
        OutCubic,
        InOutCubic,
        InQuart,
        OutQuart,
        InOutQuart,
        InQuint,
        OutQuint,
        InOutQuint,
        InExpo,
        OutExpo,
        InOutExpo,
        InCirc,
        OutCirc,
        InOutCirc,
        InElastic,
        OutElastic,
        InOutElastic,
        InBack,
        OutBack,
        InOutBack,
        InBounce,
        OutBounce,
        InOutBounce
    }

    /// <summary>How a looping tween starts each new loop.</summary>
    public enum LoopType
    {
        Restart,
        Yoyo
    }

    /// <summary>How a rotation tween reaches its end.</summary>
    public enum RotateMode
    {
        Fast = 0,
        LocalAxisAdd = 3
    }

    /// <summary>Makes tweens and controls them by target or id.</summary>
    public static class DOTween
    {
        public static TweenerCore<float, float, FloatOptions> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
            => new TweenerCore<float, float, FloatOptions>(getter, setter, endValue, duration, TweenPlugins.Float);

        public static TweenerCore<int, int, NoOptions> To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
            => new TweenerCore<int, int, NoOptions>(getter, setter, endValue, duration, TweenPlugins.Int);

        public static TweenerCore<Vector2, Vector2, NoOptions> To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
            => new TweenerCore<Vector2, Vector2, NoOptions>(getter, setter, endValue, duration, TweenPlugins.Vector2);

        public static TweenerCore<Vector3, Vector3, NoOptions> To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
            => new TweenerCore<Vector3, Vector3, NoOptions>(getter, setter, endValue, duration, TweenPlugins.Vector3);

        public static TweenerCore<Vector4, Vector4, NoOptions> To(DOGetter<Vector4> getter, DOSetter<Vector4> setter, Vector4 endValue, float duration)
            => new TweenerCore<Vector4, Vector4, NoOptions>(getter, setter, endValue, duration, TweenPlugins.Vector4);

        public static TweenerCore<Color, Color, NoOptions> To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
            => new TweenerCore<Color, Color, NoOptions>(getter, setter, endValue, duration, TweenPlugins.Color);

        /// <summary>Shakes a value around where it starts, vibrato shakes a second within strength, and ends back there.</summary>
        public static Tweener Shake(DOGetter<Vector3> getter, DOSetter<Vector3> setter, float duration, Vector3 strength, int vibrato = 10, float randomness = 90, bool fadeOut = true)
        {
            var tween = new TweenerCore<Vector3, Vector3, NoOptions>(getter, setter, strength, duration, TweenPlugins.Shake(duration, strength, vibrato, randomness, fadeOut));
            tween.easeType = Ease.Linear;
            return tween;
        }

        /// <summary>Kills the tweens whose target or id is the given one; returns how many.</summary>
        public static int Kill(object targetOrId, bool complete = false)
        {
            var found = DOTweenComponent.Tweens.Where(t => t.active && (Equals(t.target, targetOrId) || (targetOrId is string s && t.stringId == s))).ToList();
            found.ForEach(t => t.Kill(complete));
            return found.Count;
        }

        /// <summary>Tweens are kept in a growing list, so a capacity changes nothing here.</summary>
        public static void SetTweensCapacity(int tweenersCapacity, int sequencesCapacity)
        {
        }

        internal static Tweener ToTarget<T>(object target, DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Plugin<T, T> plugin)
            => new TweenerCore<T, T, NoOptions>(getter, setter, endValue, duration, plugin) { target = target };
    }
}

namespace DG.Tweening.Plugins.Options
{
    /// <summary>Options of a float tween.</summary>
    public struct FloatOptions
    {
    }

    /// <summary>Options of a tween that has none.</summary>
    public struct NoOptions
    {
    }
}
