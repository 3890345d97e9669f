using System;
using UnityEngine;

namespace Game
{
    /// <summary>A state of an Animator, picked in the inspector, to play on demand.</summary>
    [Serializable]
    public class AnimationRef
    {
        [SerializeField] protected Animator animator;
        [SerializeField] protected string animation;

        public bool IsPlayable => animator != null && !string.IsNullOrEmpty(animation);

        public void Play()
        {
            if (IsPlayable) animator.Play(animation);
        }
    }
}
