/*
 * Shows or hides one pooled yarn thread segment by fading a CanvasGroup through an animator
 * wrapper. Pool activation fades it in and deactivation fades it out. The static
 * YarnThreadController.OnClear event also fades it out if it is showing. Only one fade runs at a
 * time, because each new fade stops the one stored in action.
 */
using Game.Utilities.StateX;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MimeDex.EventSystem;

namespace Game.Songs.Children {
    [RequireComponent(typeof(RectTransform))]
    [RequireComponent(typeof(CanvasGroup))]
    [RequireComponent(typeof(AnimatorWrapper))]
    public class YarnThread : MonoBehaviour
    {
        /// <summary>
        /// The fade currently running; it is stopped before a new fade starts so two fades never
        /// drive the alpha together.
        /// </summary>
        IEnumerator action;

        RectTransform rectTransform;
        AnimatorWrapper animator;
        CanvasGroup canvasGroup;

        bool visible;

        void Awake()
        {
            rectTransform = GetComponent<RectTransform>();
            animator = GetComponent<AnimatorWrapper>();
            canvasGroup = GetComponent<CanvasGroup>();

            // Subscribes to a static event, so OnDestroy has to unsubscribe or the static delegate
            // would keep calling destroyed instances.
            YarnThreadController.OnClear += YarnThreadController_OnClear;
        }

        void OnDestroy()
        {
            YarnThreadController.OnClear -= YarnThreadController_OnClear;
        }

        void YarnThreadController_OnClear()
        {
            if (visible)
            {
                if (action != null) StopCoroutine(action);

                action = FadeOut();
                StartCoroutine(action);
            }
        }

        void OnPoolActivate(bool queue)
        {
            if (action != null) StopCoroutine(action);

            action = FadeIn();
            StartCoroutine(action);
        }

        void OnPoolDeactivate(bool queue)
        {
            if (action != null) StopCoroutine(action);

            action = FadeOut();
            StartCoroutine(action);
        }

        IEnumerator FadeIn()
        {
            // Visible is set before the animation, so a clear during fade-in still fades the
            // thread out.
            visible = true;
            canvasGroup.alpha = 1;
            yield return StartCoroutine(animator.PlayAndWait("FadeIn"));
        }

        IEnumerator FadeOut()
        {
            yield return StartCoroutine(animator.PlayAndWait("FadeOut"));
            canvasGroup.alpha = 0;
            // Visible becomes false only once the fade-out finishes, so a clear that arrives mid
            // fade-out restarts the fade.
            visible = false;
        }
    }
}
