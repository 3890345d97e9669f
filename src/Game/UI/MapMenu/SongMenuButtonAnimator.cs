/*
 * Plays a song unlock sequence over the button: it darkens the button, spawns the animation
 * prefab, plays the clip and runs the named animation, refreshing icons partway through. It then
 * fades back and removes the prefab. Play starts it without waiting; PlayAndWait can be yielded
 * on.
 */
using System.Collections;
using DG.Tweening;
using MimeDex.EventSystem;
using Game.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI.MapMenu
{
    public class SongMenuButtonAnimator : MonoBehaviour, IPlayableAnimator
    {
        [SerializeField, Required] protected Image Black;
        [SerializeField, Required] protected GameObject Animation;
        [SerializeField, Header("Animation Config")] protected string AnimationName = "Appear";
        [SerializeField] protected AudioInfo Clip;
        [SerializeField] protected float TimingToRefresh = 2.1f;

        public void Play(string animationName)
        {
            StartCoroutine(PlayAndWait(animationName));
        }

        public IEnumerator PlayAndWait(string animationName)
        {
            Black.DOFade(.7f, .25f);
            yield return new WaitForSeconds(1);

            var created = Instantiate(Animation, transform);
            created.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
            var animator = created.GetComponent<Animator>();

            yield return new WaitForSeconds(.3f);
            Clip.Play();

            yield return new WaitForSeconds(1.2f);
            var routine = StartCoroutine(animator.PlayAndWait(AnimationName));

            // The icons change while the animation is still running; with the defaults, this
            // happens about 4.6s after the start (1 + 0.3 + 1.2 + 2.1).
            yield return new WaitForSeconds(TimingToRefresh);
            RefreshIcons();

            yield return routine;

            yield return new WaitForSeconds(0.5f);
            yield return Black.DOFade(0f, .25f).WaitForCompletion();

            Destroy(created);
        }

        public void RefreshIcons()
        {
            // Sends "Refresh" to this object and its ancestors, so any SongMenuButton on it or
            // above it updates; a missing receiver is not an error.
            SendMessageUpwards("Refresh", SendMessageOptions.DontRequireReceiver);
        }
    }
}
