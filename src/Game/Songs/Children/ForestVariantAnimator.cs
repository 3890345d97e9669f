/*
 * Plays a forest variant for a named animation only when its event condition evaluates true;
 * otherwise PlayAndWait ends at once. "FadeIn" queues the Leaves_Growing Spine animation on track
 * 0 without looping and with a delay of 2, then waits only for the 1 s background fade-in.
 * "FadeOut" fades the skeleton over 0.4 s without waiting and waits for the 0.6 s background fade,
 * and other names do nothing. Play starts the same routine without waiting for it.
 */
using System.Collections;
using DG.Tweening;
using MimeDex.EventSystem;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Songs.Children
{
    public class ForestVariantAnimator : MonoBehaviour, IPlayableAnimator
    {
        [SerializeField, EventCondition] protected string condition;
        
        [Header("References")]
        [SerializeField] protected CanvasGroup background;
        [SerializeField] protected Spine.Unity.SkeletonGraphic skeletonGraphic;

        public void Play(string animationName)
        {
            StartCoroutine(PlayAndWait(animationName));
        }

        public IEnumerator PlayAndWait(string animationName)
        {
            if (!ConditionParser.ParseExpression(condition))
            {
                yield break;
            }
            
            switch (animationName)
            {
                case "FadeIn":
                {
                    var anim = skeletonGraphic.SkeletonData.Animations.Find(e => e.Name == "Leaves_Growing");
                    skeletonGraphic.AnimationState.AddAnimation(0, anim, false, 2);
                    yield return background.DOFade(1, 1f).WaitForCompletion();
                }
                    break;
                
                case "FadeOut":
                    skeletonGraphic.DOFade(0, 0.4f);
                    yield return background.DOFade(0, 0.6f).WaitForCompletion();
                    break;
            }
        }
    }
}
