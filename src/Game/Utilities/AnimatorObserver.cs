/*
 * Polls the Animator's base layer every frame and raises the configured UnityEvents when a listed
 * state becomes current (started) or the tracked one stops being current (ended). Only one listed
 * state is tracked at a time, in currentAnimation. Update checks for an end before a start, so a
 * switch from state A to state B raises A's ended and then B's started in the same frame. Start
 * checks only for a start, so a listed state that is already playing raises started once.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Game.Utilities
{
    [System.Serializable]
    public class AnimatorEvent
    {
        [SerializeField]
        [AnimationList()]
        protected string name;

        [SerializeField]
        protected UnityEvent onAnimationStarted;

        [SerializeField]
        protected UnityEvent onAnimationEnded;

        public string Name
        {
            get => name;
        }

        public UnityEvent OnAnimationStarted
        {
            get => onAnimationStarted;
        }

        public UnityEvent OnAnimationEnded
        {
            get => onAnimationEnded;
        }
    }

    [RequireComponent(typeof(Animator))]
    public class AnimatorObserver : MonoBehaviour
    {
        [SerializeField]
        protected AnimatorEvent[] events;

        private Animator animator;
        /// <summary>
        /// Name of the listed state last reported as started; null when none is tracked.
        /// </summary>
        private string currentAnimation = null;

        private void Start()
        {
            animator = GetComponent<Animator>();
            CheckAnimationStarted();
        }

        private void Update()
        {
            CheckAnimationEnded();
            CheckAnimationStarted();
        }

        private void CheckAnimationEnded()
        {
            if (currentAnimation == null) return;

            foreach (var data in events)
            {
                if (IsAnimation(data.Name)) continue;
                if (currentAnimation != data.Name) continue;

                currentAnimation = null;
                data.OnAnimationEnded.Invoke();
                Debug.LogFormat("Animation {0} ended", data.Name);
                return;
            }
        }

        private void CheckAnimationStarted()
        {
            foreach (var data in events)
            {
                if (!IsAnimation(data.Name)) continue;
                // A state that is still current does not fire again, and returning after the first
                // match raises at most one start per frame.
                if (currentAnimation == data.Name) continue;

                currentAnimation = data.Name;
                data.OnAnimationStarted.Invoke();
                Debug.LogFormat("Animation {0} started", currentAnimation);
                return;
            }
        }

        private bool IsAnimation(string name)
        {
            return animator.GetCurrentAnimatorStateInfo(0).IsName(name);
        }
    }
}
