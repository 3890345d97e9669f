/*
 * Gives events three callable coroutines that set or tween the alpha of the attached Spine
 * skeleton. Each takes its one string argument parsed by ToFloat. SetSkeletonAlpha applies the
 * value at once and yields one frame. The fade methods tween from the current alpha to 1 or 0 over
 * that many seconds and end when the tween completes.
 */
using System.Collections;
using MimeDex.EventSystem;
using DG.Tweening;
using MimeDex.Extensions;
using UnityEngine;

namespace Game.Utilities
{
    [RequireComponent(typeof(Spine.Unity.SkeletonMecanim))]
    public class SkeletonAlphaCallable : MonoBehaviour, IEventCallable
    {
        Spine.Unity.SkeletonMecanim mecanim;

        void Awake()
        {
            mecanim = GetComponent<Spine.Unity.SkeletonMecanim>();
        }

        [EventCallable]
        IEnumerator SetSkeletonAlpha(string value)
        {
            mecanim.Skeleton.A = value.ToFloat();
            yield return null;
        }

        [EventCallable]
        IEnumerator FadeInSkeletonAlpha(string value)
        {
            var tween = DOTween.To(() => mecanim.Skeleton.A, (v) =>
            {
                mecanim.Skeleton.A = v;
            }, 1, value.ToFloat());
            yield return tween.WaitForCompletion();
        }

        [EventCallable]
        IEnumerator FadeOutSkeletonAlpha(string value)
        {
            var tween = DOTween.To(() => mecanim.Skeleton.A, (v) =>
            {
                mecanim.Skeleton.A = v;
            }, 0, value.ToFloat());
            yield return tween.WaitForCompletion();
        }
    }
}
