/*
 * Shows a letters overlay as a coroutine: it starts a background blur, plays the opening sound and
 * fades the canvas in over one second. Then, for each Animator in Letters, it waits for input and
 * plays that letter's "Disappear" animation to the end. Finally it ends the blur and fades the
 * canvas out.
 */
using MimeDex.Extensions;
using DG.Tweening;
using Game.Utilities;
using UnityEngine;
using Game.Audio;
using System.Collections;
using System.Collections.Generic;
using Game.Effects.PostProcessing;

namespace Game.Gameplay
{
    public class LettersCanvasController : MonoBehaviour, IAddressableCallable
    {
        [SerializeField][Required] protected CanvasGroup CanvasGroup;
        [SerializeField][Required] protected Animator[] Letters;
        [SerializeField] protected AudioInfo openSound;
        public IEnumerator Execute(IDictionary<string,Object> parameters = null)
        {
            // The blur runs as its own coroutine, alongside the fade-in rather than before it.
            StartCoroutine(GlobalBehaviour<BackgroundBlurEffect>.Instance.StartBlur(1f));
            openSound.Play();
            yield return CanvasGroup.DOFade(1, 1).WaitForCompletion();
            foreach (var letter in Letters)
            {
                yield return StartCoroutine(IControl.WaitForInput());
                // Letters are dismissed in array order, one input press per letter.
                yield return StartCoroutine(letter.PlayAndWait("Disappear"));
            }
            // The blur ends alongside the fade-out; only the fade is awaited.
            StartCoroutine(GlobalBehaviour<BackgroundBlurEffect>.Instance.EndBlur(1));

            yield return CanvasGroup.DOFade(0, 1).WaitForCompletion();

        }
    }
}
