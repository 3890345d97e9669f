/*
 * Plays tutorial hints on a grid animator. A named hint either toggles the animator's Active flag
 * or starts a looping demo that builds a short path through GridService and then clears it. The
 * demo coroutine is stored so a new Play call or the first player input can stop it and clear the
 * grid. A separate cleanup coroutine watches for that input and is cancelled on each new Play.
 */
using MimeDex.EventSystem;
using System.Collections;
using UnityEngine;
using VectorPair = UnityEngine.Vector2Int;
using Game.Utilities.StateX;

namespace Game.Songs.Children {
    public class TutorialAnimator : MonoBehaviour, IPlayableAnimator
    {
        [SerializeField] protected Animator animator = default;

        /// <summary>
        /// Holds the running demo loop; it is null for hints that end immediately.
        /// </summary>
        Coroutine coroutine;
        Coroutine cleanupCoroutine;

        readonly GridService service = StateManager.Put<GridService>();

        public void Play(string animationName) {
            if (cleanupCoroutine != null) {
                StopCoroutine(cleanupCoroutine);
                cleanupCoroutine = null;
            }
            if (coroutine != null) {
                StopCoroutine(coroutine);
                coroutine = null;
                // A demo was interrupted partway through, so the partial path it drew is cleared
                // before the next hint starts.
                service.Clear();
            }

            Coroutine started = StartCoroutine(PlayAndWait(animationName));
            // Only the demo path keeps running; every other hint has already finished here.
            coroutine = animationName == "MoveThroughButton" ? started : null;
        }

        public IEnumerator PlayAndWait(string animationName){
            switch (animationName) {
                case "Stop":{
                    animator.SetBool("Active", false);
                    yield break;
                }
                case "Arrow":{
                    animator.SetBool("Active", true);
                    break;
                }
                case "MoveThroughButton":{
                    // Starts the watcher before the first yield, so cleanupCoroutine is set by the
                    // time Play returns.
                    cleanupCoroutine = StartCoroutine(CleanupRoutine());
                    yield return new WaitForSeconds(1f);
                    // Each round adds two steps of y-1, one of x-1 and two more of y-1, each
                    // relative to the current head. It then waits, clears the path and starts over
                    // until stopped.
                    while (true){
                        yield return StartCoroutine(MoveBy(new VectorPair(0, -1)));
                        yield return StartCoroutine(MoveBy(new VectorPair(0, -1)));
                        yield return new WaitForSeconds(0.1f);

                        yield return StartCoroutine(MoveBy(new VectorPair(-1, 0)));
                        yield return new WaitForSeconds(0.1f);
                    
                        yield return StartCoroutine(MoveBy(new VectorPair(0, -1)));
                        yield return StartCoroutine(MoveBy(new VectorPair(0, -1)));
                        yield return new WaitForSeconds(0.8f);

                        service.Clear();

                        yield return new WaitForSeconds(0.25f);
                    }
                }
            }
        }
        IEnumerator CleanupRoutine(){
            // The half-second delay comes before waiting for input, so input in the first half
            // second after the demo starts does not stop it.
            yield return new WaitForSeconds(0.5f);
            yield return StartCoroutine(IControl.WaitForInput());
            // Play may already have stopped and nulled the demo, in which case the grid is not
            // cleared twice.
            if (coroutine != null) {
                StopCoroutine(coroutine);
                coroutine = null;
                service.Clear();
            }
        }

        IEnumerator MoveBy(VectorPair movement){
            var head = service.Head;
            var neck = service.Neck;
            // Proposes the cell offset from the current head, with head and neck supplied, using
            // the same teleport-aware step computation; each move then pauses 0.1 seconds.
            service.ComputePotentialStepWithTeleports(new GridStep(head.x + movement.x, head.y + movement.y, MovementDirection.None), head, neck, false);
            yield return new WaitForSeconds(0.1f);
        }
            
    }
}
