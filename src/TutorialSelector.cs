/*
 * Frames a focus rectangle on a tutorial overlay canvas and fades the overlay in and out as
 * coroutines. Setup positions and sizes the element, fading the canvas up to 0.7 alpha only if it
 * was disabled. Hide fades the canvas to zero, then disables it.
 */
using System.Collections;
using System.Collections.Generic;
using MimeDex.Extensions;
using InControl;
using UnityEngine;

public class TutorialSelector : Singleton<TutorialSelector>
{
    public RectTransform FocusElement;
    Canvas canvas;
    CanvasGroup canvasGroup;

    protected override void Awake()
    {
        base.Awake();
        canvas = GetComponent<Canvas>();
        canvasGroup = GetComponent<CanvasGroup>();
    }

    public IEnumerator Setup(Vector2 position, Vector2 size)
    {
        return Setup(position, size, Vector2.one * 0.5f, Vector2.one * 0.5f);
    }

    public IEnumerator Setup(Vector2 position, Vector2 size, Vector2 anchorMin, Vector2 anchorMax)
    {
        FocusElement.anchoredPosition = position;
        FocusElement.sizeDelta = size;
        FocusElement.anchorMin = anchorMin;
        FocusElement.anchorMax = anchorMax;

        if (!canvas.enabled) {
            canvasGroup.alpha = 0;
            canvas.enabled = true;
            yield return new WaitUntil(() => {
                // Adds 0.05 per frame, so the fade-in from zero takes about 14 frames.
                canvasGroup.alpha += 0.05f;
                return canvasGroup.alpha >= 0.7f;
            });
        } else {
            yield return 0;
        }
    }

    public IEnumerator Hide() {
        yield return new WaitUntil(() => {
            // Fading out from 0.7 likewise takes about 14 frames before the canvas is disabled.
            canvasGroup.alpha -= 0.05f;
            return canvasGroup.alpha <= 0.0f;
        });
        canvas.enabled = false;
    }
}
