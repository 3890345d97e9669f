/*
 * Plays named race UI effects. PlayAndWait starts the coroutine whose name matches the string,
 * which covers Go, JumpCorrect, JumpWrong, Victory and Lose. The jump methods reset the bar's
 * scale and colour before animating, so each effect starts from the same state no matter how the
 * last one ended.
 */
using System.Collections;
using DG.Tweening;
using MimeDex.EventSystem;
using Game.Utilities;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Minigames.Race
{
    public class RaceUIAnimator : MonoBehaviour, IPlayableAnimator
    {
        [Header("Countdown")]
        [SerializeField] protected TextMeshProUGUI countdown;

        [Header("Bar")]
        [SerializeField] protected Image barSuccess;
        [SerializeField] protected RectTransform bar;
        [SerializeField] protected Color successColor = new Color(1, 1, 1, 0.95f);
        [SerializeField] protected Color failureColor = new Color(0.38431373f, 0.40784314f, 0.50588235f, 1f);

        [Header("Success")]
        [SerializeField] protected TextMeshProUGUI successText;
        [SerializeField] protected TextMeshProUGUI failureText;
        [SerializeField] protected Image black;
        [SerializeField] protected ParticleSystem confetti;
        [SerializeField] protected Animator victoryAnimator;
        [SerializeField] protected Animator loseAnimator;

        [Header("Sounds")]
        [SerializeField] protected AudioInfo SuccessSound;
        [SerializeField] protected AudioInfo FailureSound;

        public void Play(string animationName)
        {
            this.StartCoroutine(this.PlayAndWait(animationName));
        }

        public IEnumerator PlayAndWait(string animationName)
        {
            yield return this.StartCoroutine(animationName);
        }

        internal IEnumerator Go()
        {
            // The scale and the fade both last 0.5 s; only the fade is awaited, so both end
            // together.
            this.countdown.transform.DOScale(3, 0.5f).SetEase(Ease.OutSine);
            yield return this.countdown.DOFade(0, 0.5f).SetEase(Ease.InQuad).WaitForCompletion();
        }

        internal IEnumerator JumpCorrect()
        {
            // The last flash left the bar faded and stretched, so scale and colour are reset
            // before this one.
            this.barSuccess.rectTransform.localScale = Vector3.one;
            this.barSuccess.color = new Color(1, 1, 1, 0.95f);

            // Over 0.4 s the flash fades out while it stretches to 3× wide and 8× tall.
            this.barSuccess.DOFade(0, 0.4f).SetEase(Ease.OutSine);
            this.barSuccess.rectTransform.DOScaleY(8, 0.4f).SetEase(Ease.InQuad);
            yield return this.barSuccess.rectTransform.DOScaleX(3, 0.4f).SetEase(Ease.InQuad);
        }

        internal IEnumerator JumpWrong()
        {
            this.barSuccess.rectTransform.localScale = Vector3.one;
            // The bar is tinted with the failure colour while it shakes.
            this.barSuccess.color = this.failureColor;
            // Shakes horizontally for 0.5 s with a strength of 50, vibrato 100 and randomness 10.
            yield return this.bar.DOShakeAnchorPos(0.5f, new Vector2(50, 0), 100, 10).WaitForCompletion();
            // After the shake the bar goes fully transparent.
            this.barSuccess.color = new Color(1, 1, 1, 0);
        }

        internal IEnumerator Victory()
        {
            this.victoryAnimator.Play("FadeIn");
            this.successText.alpha = 0;
            this.confetti.Play();
            // Confetti and the fade-in run for 1 s before the text appears.
            yield return new WaitForSeconds(1);

            this.SuccessSound.Play();
            this.successText.alpha = 1;
            // The text starts at zero size and springs to full size with an elastic ease; Y starts
            // 0.1 s after X.
            this.successText.rectTransform.localScale = new Vector3(0, 0, 1);
            this.successText.rectTransform.DOScaleY(1, 0.5f)
                .SetDelay(0.1f).SetEase(Ease.OutElastic);
            yield return this.successText.rectTransform.DOScaleX(1, 0.5f)
                .SetEase(Ease.OutElastic).WaitForCompletion();
        }

        internal IEnumerator Lose()
        {
            this.FailureSound.Play();
            this.loseAnimator.Play("FadeIn");
            this.failureText.alpha = 0;
            // The black overlay fades to half opacity in 0.3 s without being awaited.
            this.black.DOFade(.5f, .3f);
            // From() makes the text start at y = 200 and slide to its set position over 1 s.
            this.failureText.rectTransform.DOAnchorPosY(200, 1, false).From();
            yield return this.failureText.DOFade(1, 0.5f).WaitForCompletion();
        }
    }
}
