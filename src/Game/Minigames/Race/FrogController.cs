/*
 * Moves a player frog along X when MoveForward is called, using FrogService for the timing rules
 * and RaceService for race start and end. Awake configures FrogService and subscribes to status
 * changes. Race start records a baseline movement, and each MoveForward then asks FrogService
 * whether it is cooling down, allowed or perfect. The answer picks a penalised short hop, a normal
 * jump or a longer perfect jump. Win or Lose plays the end animation after a short delay.
 */
using System.Collections;
using DG.Tweening;
using Game.Utilities;
using Game.Utilities.StateX;
using UniRx;
using UnityEngine;

namespace Game.Minigames.Race
{
    public class FrogController : MonoBehaviour, IMovableRunner
    {
        [Header("Timings")]
        [SerializeField] protected float jumpTiming = 0.3f;
        [SerializeField] protected float intervalBetweenJumps = 1f;
        /// <summary>
        /// The first three timings are passed to FrogService in Awake; penality is handed to
        /// CaptureLastMovement only for a jump made when FrogService says the frog cannot jump.
        /// </summary>
        [SerializeField] protected float deltaTimeForPerfectJump = 0.2f;
        [SerializeField] protected float penality = 0.5f;

        [Header("References")]
        [SerializeField] protected Animator animator;
        [SerializeField] protected string animationTriggerName;
        [SerializeField] protected string failureAnimationTriggerName;

        [Header("Jump animation")]
        [SerializeField] protected AnimationCurve jumpCurve = AnimationCurve.Linear(0, 0, 1, 1);
        [SerializeField] protected float jumpDistance = 0.3f;
        [SerializeField] protected float perfectJumpDistance = 0.4f;

        [Header("Sounds")]
        [SerializeField] protected AudioInfo JumpSound;
        [SerializeField] protected AudioInfo FailSound;

        readonly RaceService service = StateManager.Put<RaceService>();
        readonly FrogService frogService = StateManager.Put<FrogService>();

        public float DeltaTime => frogService.DeltaTime;

        void Awake()
        {
            // Runs in Awake so FrogService is configured before any status subscription can call
            // CaptureLastMovement.
            frogService.Setup(jumpTiming, intervalBetweenJumps, deltaTimeForPerfectJump);

            service.Status.Where(e => e == RaceStates.Race).Subscribe(PlayFrog).AddTo(this);
            service.Status.Where(e => e == RaceStates.Win || e == RaceStates.Lose).Subscribe(EndGame).AddTo(this);
        }

        void PlayFrog(RaceStates state)
        {
            // Records a zero-penalty movement at race start; the true flag is passed only here,
            // the other calls in this class pass false.
            frogService.CaptureLastMovement(0f, true);
        }

        public void MoveForward()
        {
            // During cooldown the input is dropped entirely, with no animation and no recorded
            // movement.
            if (frogService.IsCooldown)
                return;

            if (!frogService.CanJump)
            {
                StartCoroutine(FakeJump());
                Debug.Log("Ignored Jump");
                // The mistimed press is still recorded, with the penalty value, so FrogService can
                // take it into account for later jumps.
                frogService.CaptureLastMovement(penality, false);
                return;
            }


            Debug.Log("Jump");

            if (frogService.IsPerfect)
            {
                StartCoroutine(Jump(true));
            }
            else
            {
                StartCoroutine(Jump(false));
            }

            // Each accepted jump, perfect or not, is recorded with no penalty after its animation
            // has started.
            frogService.CaptureLastMovement(0f, false);
        }

        #region End Game

            [Header("End Race animation")]
            [SerializeField] protected string endRaceAnimationName = "EndRace";

            void EndGame(RaceStates s)
            {
                StartCoroutine(EndGameRoutine());
            }

            IEnumerator EndGameRoutine()
            {
                // Waits one second before playing the end animation state directly, bypassing the
                // trigger parameters used by the jumps.
                yield return new WaitForSeconds(1f);
                animator.Play(endRaceAnimationName);
            }

        #endregion


        #region Jumping

            IEnumerator FakeJump()
            {
                FailSound.Play();
                
                // A failed hop covers 30 percent of a normal jump, for example 0.09 units with the
                // default 0.3. SetRelative adds the distance to the current X, so successive hops
                // accumulate.
                var tween = transform.DOMoveX(jumpDistance * 0.3f, jumpTiming).SetRelative().SetEase(jumpCurve);

                animator.SetTrigger(failureAnimationTriggerName);
                yield return tween.WaitForCompletion();
                // Resets the trigger after the tween so a trigger the animator did not consume
                // cannot fire a later transition.
                animator.ResetTrigger(failureAnimationTriggerName);
            }

            IEnumerator Jump(bool isPerfect)
            {
                JumpSound.Play();

                var tween = transform.DOMoveX(isPerfect ? perfectJumpDistance : jumpDistance, jumpTiming).SetRelative().SetEase(jumpCurve);

                animator.SetTrigger(animationTriggerName);
                yield return tween.WaitForCompletion();
                animator.ResetTrigger(animationTriggerName);

            }
        #endregion
    }

    /// <summary>
    /// Snapshot of one jump attempt, with its timestamp taken from Time.time when the value is
    /// constructed.
    /// </summary>
    public struct Jump
    {
        public readonly bool IsPerfect;
        public readonly bool IsCorrect;
        public readonly float Time;

        public Jump(bool isCorrect, bool isPerfect)
        {
            IsCorrect = isCorrect;
            IsPerfect = isPerfect;
            Time = UnityEngine.Time.time;
        }
    }
}
