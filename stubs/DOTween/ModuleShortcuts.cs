// Stand-in for DOTween's module shortcuts (outside code, not served): UI, sprite, audio, light and TextMesh Pro tweens, each a tween on the component's own value.
using DG.Tweening.Core;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    /// <summary>Tweens of UI components: alpha, colour alpha, anchored position and its shake.</summary>
    public static class DOTweenModuleUI
    {
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
            => DOTween.ToTarget(target, () => target.alpha, v => target.alpha = v, endValue, duration, TweenPlugins.Float);

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
            => DOTween.ToTarget(target, () => target.color.a, v => target.color = new Color(target.color.r, target.color.g, target.color.b, v), endValue, duration, TweenPlugins.Float);

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
            => DOTween.ToTarget(target, () => target.anchoredPosition, v => target.anchoredPosition = snapping ? new Vector2(Mathf.Round(v.x), Mathf.Round(v.y)) : v, endValue, duration, TweenPlugins.Vector2);

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
            => DOTween.ToTarget(target, () => target.anchoredPosition.y, v => target.anchoredPosition = new Vector2(target.anchoredPosition.x, snapping ? Mathf.Round(v) : v), endValue, duration, TweenPlugins.Float);

        public static Tweener DOShakeAnchorPos(this RectTransform target, float duration, float strength = 100, int vibrato = 10, float randomness = 90, bool snapping = false, bool fadeOut = true)
            => target.DOShakeAnchorPos(duration, new Vector2(strength, strength), vibrato, randomness, snapping, fadeOut);

        public static Tweener DOShakeAnchorPos(this RectTransform target, float duration, Vector2 strength, int vibrato = 10, float randomness = 90, bool snapping = false, bool fadeOut = true)
        {
            var tween = DOTween.Shake(() => target.anchoredPosition, v => target.anchoredPosition = snapping ? new Vector2(Mathf.Round(v.x), Mathf.Round(v.y)) : (Vector2)v, duration, strength, vibrato, randomness, fadeOut);
            tween.target = target;
            return tween;
        }
    }

    /// <summary>Tweens of a SpriteRenderer.</summary>
    public static class DOTweenModuleSprite
    {
        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
            => DOTween.ToTarget(target, () => target.color.a, v => target.color = new Color(target.color.r, target.color.g, target.color.b, v), endValue, duration, TweenPlugins.Float);
    }

    /// <summary>Tweens of an AudioSource.</summary>
    public static class DOTweenModuleAudio
    {
        public static Tweener DOFade(this AudioSource target, float endValue, float duration)
            => DOTween.ToTarget(target, () => target.volume, v => target.volume = v, Mathf.Clamp01(endValue), duration, TweenPlugins.Float);
    }

    /// <summary>Tweens of TextMesh Pro texts.</summary>
    public static class ShortcutExtensionsTMPText
    {
        public static Tweener DOFade(this TMP_Text target, float endValue, float duration)
            => DOTween.ToTarget(target, () => target.alpha, v => target.alpha = v, endValue, duration, TweenPlugins.Float);
    }

    public static partial class ShortcutExtensions
    {
        public static Tweener DOIntensity(this Light target, float endValue, float duration)
            => DOTween.ToTarget(target, () => target.intensity, v => target.intensity = v, endValue, duration, TweenPlugins.Float);
    }
}
