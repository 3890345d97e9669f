// Stand-in for DOTween's tween settings, controls and Transform shortcuts (outside code, not served).
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>Settings chained onto a new tween.</summary>
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.easeType = ease;
            t.easeCurve = null;
            return t;
        }

        public static T SetEase<T>(this T t, AnimationCurve animCurve) where T : Tween
        {
            t.easeCurve = animCurve;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = delay;
            return t;
        }

        /// <summary>Loops the given number of times; -1 loops for ever.</summary>
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.loops = loops;
            t.loopType = loopType;
            return t;
        }

        /// <summary>Makes the end value an offset from the start value.</summary>
        public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween
        {
            t.isRelative = isRelative;
            return t;
        }

        /// <summary>Reads the duration as units per second.</summary>
        public static T SetSpeedBased<T>(this T t, bool isSpeedBased = true) where T : Tween
        {
            t.isSpeedBased = isSpeedBased;
            return t;
        }

        public static T SetId<T>(this T t, string stringId) where T : Tween
        {
            t.stringId = stringId;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        /// <summary>Runs from the given end value back to the current one, and moves the target there at once.</summary>
        public static T From<T>(this T t) where T : Tweener
        {
            t.SetFrom();
            return t;
        }
    }

    /// <summary>Controls and queries of a tween.</summary>
    public static class TweenExtensions
    {
        /// <summary>Kills the tween, first completing it when asked.</summary>
        public static void Kill(this Tween t, bool complete = false) => t.Kill(complete);

        public static bool IsActive(this Tween t) => t != null && t.active;

        public static bool IsPlaying(this Tween t) => t.active && t.isPlaying;

        public static bool IsComplete(this Tween t) => t.active && t.isComplete;

        /// <summary>The share of the tween done, 0 to 1 (over all loops when asked).</summary>
        public static float ElapsedPercentage(this Tween t, bool includeLoops = true)
            => !t.active ? 0f : t.duration <= 0 ? 1f : includeLoops && t.loops > 0 ? t.fullPosition / (t.duration * t.loops) : t.position / t.duration;

        public static int CompletedLoops(this Tween t) => t.active ? t.completedLoops : 0;

        /// <summary>Goes back to the start (with its delay) and plays forward.</summary>
        public static void Restart(this Tween t) => t.Restart();

        /// <summary>Plays back toward the start; it stops there.</summary>
        public static void PlayBackwards(this Tween t) => t.PlayBackwards();

        /// <summary>A wait, run on DOTween's own object, that ends when the tween completes (back at its start when played
        /// backwards) or is killed.</summary>
        public static YieldInstruction WaitForCompletion(this Tween t)
        {
            if (!t.active)
            {
                return null;
            }
            return DOTweenComponent.Driver.StartCoroutine(DOTweenComponent.WaitForCompletion(t));
        }
    }

    /// <summary>Tweens of a Transform's position, rotation and scale (the modules' shortcuts are in ModuleShortcuts).</summary>
    public static partial class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
            => DOTween.ToTarget(target, () => target.position, v => target.position = v, endValue, duration, TweenPlugins.Vector3);

        public static Tweener DOMoveX(this Transform target, float endValue, float duration)
            => DOTween.ToTarget(target, () => target.position.x, v => target.position = new Vector3(v, target.position.y, target.position.z), endValue, duration, TweenPlugins.Float);

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
            => DOTween.ToTarget(target, () => target.localPosition, v => target.localPosition = v, endValue, duration, TweenPlugins.Vector3);

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
            => DOTween.ToTarget(target, () => target.localPosition.x, v => target.localPosition = new Vector3(v, target.localPosition.y, target.localPosition.z), endValue, duration, TweenPlugins.Float);

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
            => DOTween.ToTarget(target, () => target.localPosition.y, v => target.localPosition = new Vector3(target.localPosition.x, v, target.localPosition.z), endValue, duration, TweenPlugins.Float);

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
            => DOTween.ToTarget(target, () => target.localScale, v => target.localScale = v, endValue, duration, TweenPlugins.Vector3);

        public static Tweener DOScale(this Transform target, float endValue, float duration)
            => target.DOScale(new Vector3(endValue, endValue, endValue), duration);

        public static Tweener DOScaleX(this Transform target, float endValue, float duration)
            => DOTween.ToTarget(target, () => target.localScale.x, v => target.localScale = new Vector3(v, target.localScale.y, target.localScale.z), endValue, duration, TweenPlugins.Float);

        public static Tweener DOScaleY(this Transform target, float endValue, float duration)
            => DOTween.ToTarget(target, () => target.localScale.y, v => target.localScale = new Vector3(target.localScale.x, v, target.localScale.z), endValue, duration, TweenPlugins.Float);

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
            => Rotation(target, () => target.rotation, q => target.rotation = q, endValue, duration, mode);

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
            => Rotation(target, () => target.localRotation, q => target.localRotation = q, endValue, duration, mode);

        /// <summary>Kills the tweens of this target; returns how many.</summary>
        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);

        static Tweener Rotation(Transform target, DOGetter<Quaternion> getter, DOSetter<Quaternion> setter, Vector3 endValue, float duration, RotateMode mode)
            => new TweenerCore<Quaternion, Vector3, NoOptions>(getter, setter, endValue, duration, TweenPlugins.Rotate(mode)) { target = target };
    }
}
