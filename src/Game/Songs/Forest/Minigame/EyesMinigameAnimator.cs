/*
 * Plays the eye minigame's presentation steps, each a coroutine named after the state it shows.
 * Play and PlayAndWait start a step by its method name, which is how EyesMinigameController runs
 * "Setup", "Ready", "Failure", "Success" and "Exit". Setup and Exit bring the blurred backdrop and
 * grid in and out. Failure plays a temporary reaction and hands control back, and Success
 * dissolves eyes and lights into a covered reveal. ui.interactable is switched off by Failure,
 * Success and Exit, and on again only by Ready and the end of Failure.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Game.Utilities;
using Game.Utilities.StateX;
using UnityEngine;
using MimeDex.EventSystem;
using MimeDex.Extensions;
using System.Linq;
using Game.Effects.PostProcessing;

namespace Game.Songs.Forest.Minigame
{
    public class EyesMinigameAnimator : MonoBehaviour, IPlayableAnimator
    {
        [Header("Setup Animation:")]
        [SerializeField]
        protected SpriteRenderer background;
        [SerializeField]
        protected Transform grid;
        [SerializeField]
        protected CanvasGroup ui;

        [Header("Failure Animation:")]
        [SerializeField]
        protected float failureWait = 1.5f;
        [SerializeField]
        protected Animator failureAnimator;
        [SerializeField]
        protected AudioInfo failureSound;
        [SerializeField]
        protected Behaviour[] failureComponents;
        [SerializeField]
        protected Animator[] mouths;

        [Header("Success Animation:")]
        [SerializeField]
        protected SpriteRenderer successCover;
        [SerializeField]
        protected AudioInfo successSound;
        [SerializeField]
        protected AudioInfo revealSound;
        [SerializeField]
        protected SpriteRenderer outcome;
        [SerializeField]
        protected SpriteRenderer[] lightCells;

        private readonly EyesService service = StateManager.Put<EyesService>();

        public void Play(string animationName)
        {
            StartCoroutine(PlayAndWait(animationName));
        }

        public IEnumerator PlayAndWait(string animationName)
        {
            // StartCoroutine with a string looks up a coroutine method of that name on this
            // component, so animationName must match one of the methods below.
            yield return StartCoroutine(animationName);
        }

        private IEnumerator Setup()
        {
            // The blur runs on the blur behaviour's own coroutine and is not awaited, so it plays
            // alongside the fades below.
            GlobalBehaviour<BackgroundBlurEffect>.Instance.StartCoroutine(GlobalBehaviour<BackgroundBlurEffect>.Instance.StartBlur(0.5f));

            // Raises DOTween's capacity to 500 tweens and 50 sequences before this game creates
            // its many tweens.
            DOTween.SetTweensCapacity(500, 50);
            yield return background.DOFade(1f, 0.25f).WaitForCompletion();
            yield return grid.DOLocalMoveY(0f, 0.5f).WaitForCompletion();
        }

        private IEnumerator Ready()
        {
            yield return null;
            // The fade is not awaited, so the UI becomes clickable at once while it fades in.
            ui.DOFade(1f, 0.5f);
            ui.interactable = true;
        }

        private IEnumerator Exit()
        {
            ui.interactable = false;
            ui.DOFade(0f, 0.5f);
            yield return grid.DOLocalMoveY(-10f, 0.5f).SetEase(Ease.InOutQuad).WaitForCompletion();

            GlobalBehaviour<BackgroundBlurEffect>.Instance.StartCoroutine(GlobalBehaviour<BackgroundBlurEffect>.Instance.EndBlur(0.5f));
            yield return background.DOFade(0f, 0.25f).WaitForCompletion();

            yield return new WaitForSeconds(1f);
        }

        private IEnumerator Failure()
        {
            ui.interactable = false;
            failureAnimator.SetBool("IsActive", true);

            foreach (var component in failureComponents) { component.enabled = true; }
            // Mouths start cringing 0.05 s apart, so with 10 mouths the sound plays after about
            // half a second.
            foreach (var mouth in mouths)
            {
                mouth.Play("Cringing");
                yield return new WaitForSeconds(0.05f);
            }
            failureSound.Play();
            yield return new WaitForSeconds(failureWait);

            // Everything the failure turned on is reverted before the UI is clickable again, ready
            // for the next attempt.
            failureAnimator.SetBool("IsActive", false);
            yield return new WaitForSeconds(0.1f);
            foreach (var component in failureComponents) { component.enabled = false; }
            foreach (var mouth in mouths) { mouth.Play("Closed"); }
            yield return new WaitForSeconds(0.1f);

            ui.interactable = true;
        }

        private IEnumerator Success()
        {
            ui.interactable = false;

            yield return new WaitForSeconds(0.5f);
            successSound.Play();
            yield return ui.DOFade(0f, 0.5f).WaitForCompletion();

            // Animators are disabled first so they stop driving the sprites, which are then
            // stretched to three times their width and faded out.
            foreach (var light in GetComponentsInChildren<LightController>())
            {
                foreach (var animator in light.GetComponentsInChildren<Animator>())
                {
                    animator.enabled = false;
                }
                foreach (var renderer in light.GetComponentsInChildren<SpriteRenderer>())
                {
                    renderer.transform.DOScaleX(3f, 0.5f);
                    renderer.DOFade(0, 0.5f);
                }
            }

            foreach (var eye in GetComponentsInChildren<EyeController>())
            {
                foreach (var animator in eye.GetComponentsInChildren<Animator>()) { animator.enabled = false; }
                foreach (Transform child in eye.transform)
                {
                    var renderer = child.GetComponent<SpriteRenderer>();
                    renderer.transform.DOScaleX(3f, 0.5f);
                    renderer.DOFade(0, 0.5f);
                }
            }

            yield return new WaitForSeconds(0.2f);
            var blinkLights = lightCells.Shuffle();
            int counter = 0;
            foreach (var e in blinkLights)
            {
                // Integer division groups the shuffled cells in fives: cells 0 to 4 start at once,
                // 5 to 9 after 0.1 s, and 10 to 14 after 0.2 s.
                e.DOFade(1f, 1f).SetDelay((counter / 5) * 0.1f);
                counter++;
            }

            yield return new WaitForSeconds(.6f);
            revealSound.Play();
            // The cover's first child fades in over the scene so the background, grid and blink
            // cells can be hidden out of sight. It then fades out to show what remains.
            yield return successCover.transform.GetChild(0).GetComponent<SpriteRenderer>().DOFade(1f, 0.5f).WaitForCompletion();
            background.gameObject.SetActive(false);
            grid.gameObject.SetActive(false);
            foreach (var e in blinkLights) { e.gameObject.SetActive(false); }

            yield return new WaitForSeconds(0.2f);
            yield return successCover.transform.GetChild(0).GetComponent<SpriteRenderer>().DOFade(0f, 0.5f).WaitForCompletion();

            GlobalBehaviour<BackgroundBlurEffect>.Instance.StartCoroutine(GlobalBehaviour<BackgroundBlurEffect>.Instance.EndBlur(0.5f));
            yield return new WaitForSeconds(1f);
        }
    }
}
