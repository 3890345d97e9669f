/*
 * Moves a runner to the right with a speed that decays every frame and rises by a fixed step on
 * each MoveForward call. Update lowers the speed by deceleration scaled by frame time, sends speed
 * divided by maxSpeed to the animator, and moves the transform. Awake subscribes to the race
 * status. When the status becomes Win or Lose, the end-race animation plays one second later.
 */
using System.Collections;
using UniRx;
using UnityEngine;
using Game.Utilities.StateX;

namespace Game.Minigames.Race
{

    public class HedgehogController : MonoBehaviour, IMovableRunner
    {
        private readonly RaceService service = StateManager.Put<RaceService>();

        [Header("References")]
        [SerializeField] protected Animator animator;
        [SerializeField] protected string animationSpeedParameter;

        [Header("Timings")]
        [SerializeField] protected float maxSpeed = 3;
        [SerializeField] protected float deceleration = 0.1f;
        [SerializeField] protected float acceleration = 0.4f;
        [SerializeField] protected float intervalBetweenMovements = 1f;

        [Readonly]
        [SerializeField] private float speed;

        [Header("End Race animation")]
        [SerializeField] protected string endRaceAnimationName = "EndRace";

        private void Awake()
        {
            this.service.Status
                .Where(e => e == RaceStates.Win || e == RaceStates.Lose)
                .Subscribe(this.EndGame)
                .AddTo(this);
        }

        private void Update()
        {
            // Speed never drops below 0: with speed 1, deceleration 0.1 and a 0.5 s frame it
            // becomes 0.95.
            this.speed = Mathf.Max(0, this.speed - this.deceleration * Time.deltaTime);
            // Normalised to 0..1, because speed is capped at maxSpeed.
            this.animator.SetFloat(this.animationSpeedParameter, this.speed / this.maxSpeed);
            this.transform.position += Vector3.right * this.speed * Time.deltaTime;
        }

        private void EndGame(RaceStates state)
        {
            this.StartCoroutine(this.EndGameRoutine());
        }

        private IEnumerator EndGameRoutine()
        {
            yield return new WaitForSeconds(1f);
            this.animator.Play(this.endRaceAnimationName);
        }

        public void MoveForward()
        {
            // Each call adds a fixed amount, not a time-scaled one, capped at maxSpeed: 2.8 + 0.4
            // gives 3, not 3.2.
            this.speed = Mathf.Min(this.maxSpeed, this.speed + this.acceleration);
        }
    }
}
