/*
 * Holds the race's shared reactive state, the status and the countdown number, which controllers
 * write and the UI reads.
 */
using Game.Utilities.StateX;
using UniRx;

namespace Game.Minigames.Race
{
    public class RaceService : BaseService
    {
        public ReactiveProperty<RaceStates> Status { get; } = new ReactiveProperty<RaceStates>();
        /// <summary>
        /// Starts at 4, outside the 0..3 range that the UI shows.
        /// </summary>
        public ReactiveProperty<int> Countdown { get; } = new ReactiveProperty<int>{Value = 4};

        public RaceService()
        {
            this.Status.AddTo(this).NotifyUpdateTo(this);
            this.Countdown.AddTo(this).NotifyUpdateTo(this);
        }
    }
}
