/*
 * Animates a handle as a band of repeated line objects that slide between two points and shrink
 * toward the middle, so shifting a single offset makes the band appear to scroll. Awake spawns
 * numberOfLines copies of the prefab, and Update repositions all of them each frame from the
 * offset. Play and PlayAndWait tween that offset for a named move: plain moves shift it by 0.2,
 * while failed moves nudge it by 0.05 and back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using MimeDex.EventSystem;
using UnityEngine;

namespace Game.Songs.Mother.Minigame
{
    public class HandleAnimator : MonoBehaviour, IPlayableAnimator
    {
        [SerializeField]
        protected AnimationCurve positionCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);

        [SerializeField]
        protected AnimationCurve scalingCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);

        [SerializeField]
        protected GameObject linePrefab;

        [SerializeField]
        protected int numberOfLines;

        [SerializeField, Header("Position")]
        protected Vector2 from;
        
        [SerializeField]
        protected Vector2 to;

        [SerializeField, Header("Scaling")]
        protected Vector3 maxScale;

        [SerializeField]
        protected Vector3 minScale;

        [SerializeField, Header("Numeric parameters")]
        private float offset = 0;

        private List<GameObject> bars;

        private void Awake()
        {
            // bars must hold numberOfLines entries, because Update indexes it by the same count.
            bars = new List<GameObject>(numberOfLines);
            for (int i = 0; i < numberOfLines; i++)
            {
                var obj = Instantiate(linePrefab, transform);
                Realign(obj, i);
                bars.Add(obj);
            }
        }

        private void Update()
        {
            for (int i = 0; i < numberOfLines; i++)
            {
                Realign(bars[i], i);
            }
        }

        private void Realign(GameObject bar, int index)
        {
            // Each bar gets an evenly spaced phase, passed through DivMod(1) before use; with 5
            // lines and offset 0, bar 2 sits at 2 / 5 = 0.4.
            var v = (index / (float)numberOfLines + offset).DivMod(1);
            bar.transform.localPosition = Vector2.Lerp(from, to, positionCurve.Evaluate(v));
            // Scale dips from maxScale at phase 0 to minScale at 0.5, then rises back to maxScale
            // at 1; phase 0.25 lands halfway between the two.
            bar.transform.localScale = v < 0.5f ? 
                Vector3.Lerp(maxScale, minScale, v * 2) : 
                Vector3.Lerp(minScale, maxScale, (v - 0.5f) * 2);
        }

        public void Play(string animationName)
        {
            // Starts the coroutine on this component without waiting for it.
            StartCoroutine(PlayAndWait(animationName));
        }

        public IEnumerator PlayAndWait(string animationName)
        {
            switch (animationName)
            {
                case "right":
                    // SetRelative makes -0.2 a change to offset rather than a target; with 5
                    // lines, 0.2 equals one bar spacing.
                    yield return DOTween.To(() => offset, value => offset = value, -0.2f, 0.3f)
                        .SetRelative()
                        .SetEase(Ease.InOutQuad)
                        .WaitForCompletion();
                    break;
                case "left":
                    yield return DOTween.To(() => offset, value => offset = value, 0.2f, 0.3f)
                        .SetRelative()
                        .SetEase(Ease.InOutQuad)
                        .WaitForCompletion();
                    break;
                case "rightFail":
                    // Two yoyo loops go out 0.05 and come back, leaving offset where it started.
                    yield return DOTween.To(() => offset, value => offset = value, -0.05f, 0.1f)
                        .SetRelative()
                        .SetEase(Ease.InOutQuad)
                        .SetLoops(2, LoopType.Yoyo)
                        .WaitForCompletion();
                    break;
                case "leftFail":
                    yield return DOTween.To(() => offset, value => offset = value, 0.05f, 0.1f)
                        .SetRelative()
                        .SetEase(Ease.InOutQuad)
                        .SetLoops(2, LoopType.Yoyo)
                        .WaitForCompletion();
                    break;
                default:
                    // Any name other than the four cases above throws.
                    throw new Exception("No such animation \"{0}\"".FormatWith(animationName));
            }
        }
    }
}
