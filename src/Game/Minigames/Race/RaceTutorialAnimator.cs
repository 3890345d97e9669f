/*
 * Plays tutorial animations by starting the coroutine whose name matches the given string, such as
 * ShowUI or Stop. The last coroutine handle and tween are tracked, and Clear stops both. Clear
 * runs on an empty name and whenever the Race game event fires. ShowUI fades the panel in, then
 * makes the frog service jump on a steady rhythm to demonstrate the timing. PlayAndWait finishes
 * at once.
 */
using System;
using System.Collections;
using DG.Tweening;
using MimeDex.EventSystem;
using Game.Utilities.StateX;
using UnityEngine;

namespace Game.Minigames.Race
{
    public class RaceTutorialAnimator : MonoBehaviour, IPlayableAnimator
    {
        [SerializeField] protected CanvasGroup group;
        private readonly FrogService frogService = StateManager.Put<FrogService>();
        private Coroutine coroutine;
        Tweener tween;
        private GameEventBus.Subscription subscription;

        void OnEnable()
        {
            this.subscription = GameEventBus.Subscribe(GameEventBus.EventNames.Race);
            // Any Race event clears whatever tutorial animation is running.
            this.subscription.On((Params p) => this.Clear());
        }

        void OnDisable()
        {
            this.subscription.Off();
        }

        public void Play(string animationName)
        {
            if (animationName.IsNullOrEmpty())
            {
                this.Clear();
                return;
            }

            // StartCoroutine runs the named method up to its first yield before returning, so
            // inside Stop, Clear still sees the previous coroutine.
            this.coroutine = this.StartCoroutine(animationName);
        }

        void Clear()
        {
            if (this.coroutine != null)
            {
                this.StopCoroutine(this.coroutine);
                this.coroutine = null;
            }
            if (this.tween != null)
            {
                this.tween.Kill();
                this.tween = null;
            }
        }

        internal IEnumerator ShowUI()
        {
            yield return new WaitForSeconds(0.5f);
            this.group.gameObject.SetActive(true);
            this.group.alpha = 0;
            // Clearing the field on completion stops Clear from killing a tween that has already
            // finished.
            this.tween = this.group.DOFade(1, 0.25f).OnComplete(() => this.tween = null);

            // Silent, so the timer restarts without publishing a jump.
            this.frogService.CaptureLastMovement(0, true);
            yield return this.tween.WaitForCompletion();

            // Loops until Clear stops it. Each cycle jumps 0.5 s after CanJump becomes true, so
            // jumps are the interval plus 0.5 s apart.
            while (true)
            {
                yield return new WaitUntil(() => this.frogService.CanJump);
                yield return new WaitForSeconds(0.5f);
                this.frogService.CaptureLastMovement();
            }
        }

        internal IEnumerator Stop()
        {
            // Stops the running ShowUI loop before fading out.
            this.Clear();
            this.tween = this.group.DOFade(0, .15f).OnComplete(() => this.tween = null);
            yield return this.tween.WaitForCompletion();
            this.group.gameObject.SetActive(false);
            // Restores full alpha while the object is inactive, so the next ShowUI starts from a
            // known state.
            this.group.alpha = 1;
        }

        public IEnumerator PlayAndWait(string animationName)
        {
            yield break;
        }
    }
}
