/*
 * Makes the weight of the attached PostProcessVolume flicker without end. Each step tweens the
 * weight to a random target on the other side of 0.5, taking between MinTime and MaxTime seconds.
 * After a step that lands low, it pauses for MinDelay to MaxDelay seconds. It starts from Start
 * when Autoplay is set, or through Play.
 */
using MimeDex.Extensions;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine;
using Game.Gameplay;

namespace Game.Gameplay
{
    [RequireComponent(typeof(PostProcessVolume))]
    public class PostProcessingRandomizer : MonoBehaviour
    {
        [SerializeField] protected float MinTime = .5f;
        [SerializeField] protected float MaxTime = 2f;
        [SerializeField] protected float MinDelay = .5f;
        [SerializeField] protected float MaxDelay = 2f;
        [SerializeField] protected bool Autoplay;
        private PostProcessVolume postProcessVolume;

        private void Start()
        {
            postProcessVolume = GetComponent<PostProcessVolume>();
            if(Autoplay) Play();
        }

        public void Play()
        {
            // Each call starts another independent endless loop on the same volume.
            StartCoroutine(PlayPostProcessingAnimation()); 
        }
        public IEnumerator PlayPostProcessingAnimation()
        {
            while (true)
            {
                yield return Animate().WaitForCompletion();
                // Only the low state pauses; after landing high, the next tween back down starts
                // at once.
                if (postProcessVolume.weight < .5f) yield return new WaitForSeconds(Random.Range(MinDelay, MaxDelay));
            }
        }
        private Tweener Animate()
        {
            float time = Random.Range(MinTime, MaxTime);
            float val = 0;
            // Above 0.5 the target is 0 to 0.4, otherwise 0.6 to 1; a weight of exactly 0.5 goes
            // high. For example, starting at weight 0, the first tween rises to somewhere in 0.6
            // to 1, and the next falls back to 0.4 or below.
            if (postProcessVolume.weight > .5f) val = Random.Range(0f, .4f);
            else val = Random.Range(.6f, 1f);

            return DOTween.To(() => postProcessVolume.weight, (f) => postProcessVolume.weight = f, val, time);
        }
    }
}
