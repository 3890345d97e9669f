/*
 * Times a rhythm of jumps. LastMovement holds the time of the last jump, and the derived
 * properties compare the elapsed time with the configured interval. Setup stores the timings and
 * hooks OnJump into this service. CaptureLastMovement builds a Jump from the current timing,
 * restarts the timer, and publishes the Jump on OnJump unless told to stay silent.
 */
using Game.Utilities.StateX;
using UnityEngine;
using UniRx;

namespace Game.Minigames.Race
{
    public class FrogService : BaseService
    {
        private float jumpTiming;
        private float intervalBetweenJumps;
        private float deltaTimeForPerfectJump;

        public float LastMovement { get; private set; }
        public float DeltaTime => Time.time - this.LastMovement;
        /// <summary>
        /// Fraction of the interval that has elapsed, clamped to 0..1: with a 1 s interval and 0.25
        /// s elapsed it is 0.25.
        /// </summary>
        public float Percentage => Mathf.Clamp01(this.DeltaTime / this.intervalBetweenJumps);
        public bool CanJump => this.DeltaTime >= this.intervalBetweenJumps;
#pragma warning disable CS0108
        /// <summary>
        /// With a 1 s interval and a 0.2 s window, 1.1 s elapsed gives 0.1 &lt; 0.2, which is true.
        /// An early jump gives a negative difference and is also true.
        /// </summary>
        public bool IsPerfect => this.DeltaTime - this.intervalBetweenJumps < this.deltaTimeForPerfectJump;
#pragma warning restore CS0108
        /// <summary>
        /// A positive penalty moves LastMovement into the future, and the cooldown lasts until that
        /// time passes.
        /// </summary>
        public bool IsCooldown => this.LastMovement > Time.time;
        public ReactiveCommand<Jump> OnJump { get; } = new ReactiveCommand<Jump>();

        public void Setup(float jumpTiming, float intervalBetweenJumps, float deltaTimeForPerfectJump)
        {
            this.OnJump.AddTo(this).NotifyUpdateTo(this);
            this.jumpTiming = jumpTiming;
            this.intervalBetweenJumps = intervalBetweenJumps;
            this.deltaTimeForPerfectJump = deltaTimeForPerfectJump;
        }

        public void CaptureLastMovement(float penality = 0, bool silent = false)
        {
            // The Jump is built before LastMovement changes, so it records the timing of the jump
            // being made.
            var ev = new
            Jump(this.CanJump, this.IsPerfect);
            this.LastMovement = Time.time + penality;

            if (silent)
                return;

            this.OnJump.Execute(ev);
        }
    }
}
