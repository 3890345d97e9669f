/*
 * Plays named animations for the jigsaw puzzle. "Victory" is scripted here with DOTween, and any
 * other name is forwarded to the IPlayableAnimator on animatorWrapper. Play starts the coroutine
 * without waiting, while PlayAndWait lets a caller yield until it ends.
 */
using System.Collections;
using DG.Tweening;
using MimeDex.EventSystem;
using Game.Utilities;
using UnityEngine;
using UnityEngine.Rendering;

namespace Game.Minigames.JigsawPuzzle
{
    public class JigsawPuzzleAnimator : MonoBehaviour, IPlayableAnimator
    {
        [SerializeField] protected GameObject BackButton;
        [Header("Door")]
        [SerializeField, HavingComponents(typeof(IAnimatorWrapper))] protected GameObject animatorWrapper;
        
        [Header("Victory")]
        [SerializeField] protected SpriteRenderer Black;
        [SerializeField] protected SortingGroup Jar;
        [SerializeField] protected GameObject[] Pieces;
        [SerializeField] protected AudioInfo VictorySound;

        public void Play(string animationName)
        {
            this.StartCoroutine(this.PlayAndWait(animationName));
        }

        public IEnumerator PlayAndWait(string animationName)
        {
            if (animationName == "Victory")
            {
                this.BackButton.SetActive(false);
                this.Jar.sortingOrder = 10;

                // Reparenting the pieces under the jar makes them follow its move and scale.
                foreach (var i in this.Pieces)
                    i.transform.parent = this.Jar.transform;

                this.Black.DOFade(1, 1f);
                // The wait handle is not yielded, so this 0.5 s move overlaps the sound and the
                // scale tween that follow.
                this.Jar.transform.DOLocalMove(new Vector3(0, 0.5f, 0), 0.5f).WaitForCompletion();

                this.VictorySound.Play();
                // The victory sequence lasts about 1.5 s: a 0.5 s scale-up, then a 1 s hold.
                yield return this.Jar.transform.DOScale(1.2f, 0.5f).WaitForCompletion();
                yield return new WaitForSeconds(1);
            }
            else
            {
                // Runs the wrapper's coroutine on this component and waits for it to finish.
                yield return this.StartCoroutine(this.animatorWrapper.GetComponent<IPlayableAnimator>().PlayAndWait(animationName));
            }
        }
    }
}
