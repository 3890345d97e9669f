using System.Collections;
using DG.Tweening;
using MimeDex.Extensions;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

namespace Game.Effects.PostProcessing
{
    /// <summary>
    /// Blurs what lies behind the menus: a post-processing volume whose weight is the blur amount,
    /// 0 (sharp) to 1 (fully blurred).
    /// </summary>
    public class BackgroundBlurEffect : GlobalBehaviour<BackgroundBlurEffect>
    {
        [SerializeField] protected PostProcessVolume volume;

        private Tween tween;

        /// <summary>Makes the volume when none is set and starts unblurred.</summary>
        public IEnumerator Init()
        {
            if (volume == null) volume = gameObject.AddComponent<PostProcessVolume>();
            volume.weight = 0.0f;
            yield break;
        }

        public IEnumerator StartBlur(float time) => BlurTo(1.0f, time);

        public IEnumerator EndBlur(float time) => BlurTo(0.0f, time);

        /// <summary>A blur still running is replaced by the new one, from the current amount.</summary>
        IEnumerator BlurTo(float amount, float time)
        {
            if (volume == null) yield return Init();
            tween?.Kill();
            tween = DOTween.To(() => volume.weight, value => volume.weight = value, amount, time).SetEase(Ease.Linear);
            yield return tween.WaitForCompletion();
        }
    }
}
