/*
 * Plays the end credits in one coroutine started from Start. If whiteScreenCondition holds, it
 * snaps a white cover on and fades it out. It then waits initialDelay, starts the music track and
 * scrolls creditsText upward every frame, using fastSpeed while the primary button is held and
 * slowSpeed otherwise. When the text has moved far enough, one of two branches runs: if
 * goodEndingCondition evaluates above zero, the ending graphics fade in and the player must press
 * a button; otherwise it waits for the music to end or a button press. Finally the audio fades, a
 * white cover fades in and targetScene is loaded.
 */
using DG.Tweening;
using MimeDex.EventSystem;
using MimeDex.Extensions;
using Game.Audio;
using I2.Loc;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Game.Gameplay
{

    public class CreditsController : MonoBehaviour
    {
        [Header("References")]
        [SerializeField] protected TextMeshProUGUI creditsText;
        
        [Header("White screen")]
        [SerializeField] protected string whiteScreenCondition = "S[746]";
        
        [Header("Good Ending")]
        [EventCondition][SerializeField] protected string goodEndingCondition;
        [SerializeField] protected CanvasGroup endingGraphics;
        [SerializeField] protected Image endingTitle;
        [SerializeField] protected TextMeshProUGUI endingText;
        
        [Header("Audio")]
        [SerializeField] protected AudioSource player;
        [SerializeField] protected MusicTrack track;
        
        [Header("Params")]
        [SerializeField] protected float slowSpeed;
        [SerializeField] protected float fastSpeed;
        [SerializeField] protected float initialDelay;
        [SerializeField][SceneList] protected string targetScene;
        private void Start()
        {
            StartCoroutine(RunCredits()); 
        }

        private IEnumerator RunCredits()
        {
            if (ConditionParser.ParseExpression(whiteScreenCondition, true))
            {
                Cover.Instance.SetColor(Color.white);
                // Stopping the cover's coroutines both before and after a one-frame yield also
                // cancels any cover fade started during that frame, so nothing can override the
                // white colour before this fade begins.
                Cover.Instance.StopAllCoroutines();
                yield return null;
                Cover.Instance.StopAllCoroutines();
                // The fade runs as a coroutine owned by this component, so the StopAllCoroutines
                // calls on Cover cannot cancel it.
                StartCoroutine(Cover.Instance.FadeTo(2f, new Color(1f,1f,1f, 0f)));
            }
            yield return new WaitForSeconds(initialDelay);
            player.clip = track.AudioFile;
            player.volume = track.Volume;
            player.Play();
            var rect = creditsText.rectTransform;
            // The scaler's reference resolution sets the scroll distance below, so the text must
            // sit under a CanvasScaler.
            var canvas = creditsText.GetComponentInParent<CanvasScaler>();
            while (true)
            {
                float speed = IControl.GetPrimaryButton() ? fastSpeed : slowSpeed;
                // Speed is in anchored-position units per second; multiplying by Time.deltaTime
                // keeps the scroll rate independent of frame rate.
                rect.anchoredPosition += Vector2.up * speed * Time.deltaTime;
                
                // For example, with a preferred height of 3000 and a reference height of 1080,
                // scrolling stops once y passes 4080, which is the text's own height plus one
                // reference screen.
                if (rect.anchoredPosition.y > creditsText.preferredHeight + canvas.referenceResolution.y) 
                {
                    break;
                }
                yield return null;
            }

            yield return new WaitForSeconds(1);
            // Any positive result selects the good ending; zero or negative falls through to the
            // plain wait.
            if (ConditionParser.Parse(goodEndingCondition).Evaluate() > 0)
            {
                yield return endingGraphics.DOFade(1, 3).WaitForCompletion();
                yield return new WaitForSeconds(1);
                yield return endingTitle.DOFade(1, 1).WaitForCompletion();
                yield return new WaitForSeconds(.5f);
                yield return endingText.DOFade(1, 1).WaitForCompletion();
                yield return StartCoroutine(IControl.WaitForInput());
            }
            else
            {
                yield return new WaitForSeconds(2);
                // The wait ends when the track stops playing or on the frame the primary button
                // goes down, whichever comes first.
                yield return new WaitWhile(() => player.isPlaying && !IControl.GetPrimaryButtonDown());
            }

            // The audio fade is not awaited, so it runs alongside the 3-second cover fade and ends
            // a second before it.
            player.DOFade(0, 2);
            yield return StartCoroutine(Cover.Instance.FadeIn(3, Color.white, true));
            SceneManager.LoadScene(targetScene);
        }

    }
}
