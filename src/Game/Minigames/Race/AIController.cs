/*
 * Drives a computer-controlled racer by firing an inspector-wired UnityEvent at random intervals
 * while the shared RaceService status is Race. Status changes start the loop when the status is
 * Race and stop it on any other status, and the running coroutine is kept in one field between the
 * two.
 */
using UnityEngine;
using Game.Utilities.StateX;
using UniRx;
using UnityEngine.Events;
using Game.Songs;

namespace Game.Minigames.Race
{
    public class AIController : MonoBehaviour
    {
        /// <summary>
        /// Bounds in seconds for the random wait between actions, so the defaults give roughly five
        /// to ten actions per second.
        /// </summary>
        [SerializeField] protected float minTime = 0.1f;
        [SerializeField] protected float maxTime = 0.2f;
        [SerializeField] protected UnityEvent actionEvent = default;

        readonly RaceService service = StateManager.Put<RaceService>();

        Coroutine routine;

        void Start()
        {
            service.Status.Where(e => e == RaceStates.Race).Subscribe(StartActionLoop).AddTo(this);
            // The routine != null check means StopCoroutine is only reached after a loop was
            // started, so a status change before any race never stops a null coroutine.
            service.Status.Where(e => e != RaceStates.Race && routine != null).Subscribe(StopActionLoop).AddTo(this);
        }

        void StartActionLoop(RaceStates state)
        {
            Debug.Log("Start loop");
            routine = StartCoroutine(ActionLoop());
        }

        void StopActionLoop(RaceStates state)
        {
            Debug.Log("Stop loop");
            StopCoroutine(routine);
            routine = null;
        }

        System.Collections.IEnumerator ActionLoop()
        {
            while (true)
            {
                // Random.Range with floats can return either bound, so each wait lies anywhere
                // from minTime to maxTime inclusive.
                yield return new WaitForSeconds(Random.Range(minTime, maxTime));
                actionEvent.Invoke();
            }
        }
    }
}
