using System.Collections;
using UnityEngine;

namespace MimeDex.EventSystem
{
    /// <summary>Something that plays named animations, alone or waiting for their end.</summary>
    public interface IPlayableAnimator
    {
        void Play(string animationName);

        IEnumerator PlayAndWait(string animationName);
    }

    /// <summary>A playable animator that also starts states at a time, cross-fades and tells which state plays.</summary>
    public interface IAnimatorWrapper : IPlayableAnimator
    {
        void Play(string animationName, int layer, float normalizedTime);

        bool IsPlaying(string animationName);

        IEnumerator CrossFadeAndWait(string animationName, float duration);
    }

    /// <summary>Plays the states of the Animator beside it by name.</summary>
    [RequireComponent(typeof(Animator))]
    public class AnimatorWrapper : MonoBehaviour, IAnimatorWrapper
    {
        Animator Animator => GetComponent<Animator>();

        public void Play(string animationName) => Animator.Play(animationName);

        public void Play(string animationName, int layer, float normalizedTime) => Animator.Play(animationName, layer, normalizedTime);

        public bool IsPlaying(string animationName) => Animator.GetCurrentAnimatorStateInfo(0).IsName(animationName);

        public IEnumerator PlayAndWait(string animationName) => Animator.PlayAndWait(animationName);

        public IEnumerator CrossFadeAndWait(string animationName, float duration)
        {
            Animator.CrossFade(animationName, duration);
            return Animator.WaitForEnd(animationName);
        }
    }
}
