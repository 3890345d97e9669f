/*
 * State machine for the song menu with the statuses Closed, Open, Collectibles and Lightbox, held
 * in reactive properties that views subscribe to. Every accepted switch sets IsTransitioning
 * before changing Status, and further requests are refused until a view calls Ready. OpenMenu
 * works only from Closed; the other requests need the menu open and idle. Back steps down one
 * level: Lightbox to Collectibles, Collectibles to Open, Open to Closed.
 */
using UniRx;
using MimeDex.EventSystem;
using Game.Utilities.StateX;
using static Game.Utilities.StateX.ReativeExtensions;

namespace Game.UI.SongMenu
{
    public class SongMenuService : BaseService
    {
        public ReactiveProperty<bool> IsTransitioning { get; private set; } = false.Obs();

        public ReactiveProperty<SongMenuStatus> Status { get; private set; } = SongMenuStatus.Closed.Obs();

        public bool IsOpen
        {
            get
            {
                return Status.Value != SongMenuStatus.Closed;
            }
        }

        private bool CanSwitchState
        {
            get
            {
                return !IsTransitioning.Value && IsOpen;
            }
        }

        public SongMenuService()
        {
            IsTransitioning.AddTo(this).NotifyUpdateTo(this);
            Status.AddTo(this).NotifyUpdateTo(this);
        }

        public void Back()
        {
            // Back sets IsTransitioning itself instead of using SafeSwitchStatus. For a status
            // outside the three cases, Status stays the same but the transition flag is still set
            // until Ready.
            if (
                IsTransitioning.Value ||
                Status.Value == SongMenuStatus.Closed
            )
            {
                return;
            }

            IsTransitioning.Value = true;

            switch (Status.Value)
            {
                case SongMenuStatus.Open:
                    Status.Value = SongMenuStatus.Closed;
                    break;
                case SongMenuStatus.Collectibles:
                    Status.Value = SongMenuStatus.Open;
                    break;
                case SongMenuStatus.Lightbox:
                    Status.Value = SongMenuStatus.Collectibles;
                    break;
            }
        }

        public void OpenMenu()
        {
            if (IsTransitioning.Value || IsOpen)
            {
                return;
            }
            SafeSwitchStatus(SongMenuStatus.Open);
        }

        public void CloseMenu()
        {
            if (!CanSwitchState)
            {
                return;
            }
            SafeSwitchStatus(SongMenuStatus.Closed);
        }

        public void CloseCollectibles()
        {
            if (!CanSwitchState)
            {
                return;
            }
            SafeSwitchStatus(SongMenuStatus.Open);
        }

        public void OpenCollectibles()
        {
            if (!CanSwitchState)
            {
                return;
            }
            SafeSwitchStatus(SongMenuStatus.Collectibles);
        }

        public void OpenLightbox()
        {
            if (!CanSwitchState)
            {
                return;
            }
            SafeSwitchStatus(SongMenuStatus.Lightbox);
        }

        private void SafeSwitchStatus(SongMenuStatus status)
        {
            // Requesting the current status does nothing and leaves IsTransitioning false, so no
            // Ready call follows.
            if (status == Status.Value)
            {
                return;
            }

            // IsTransitioning is set before Status, so subscribers reacting to the new status
            // already see a transition in progress.
            IsTransitioning.Value = true;
            Status.Value = status;
        }

        /// <summary>
        /// Views call this when their animation ends. It clears the flag without checking whether a
        /// transition was running.
        /// </summary>
        public void Ready()
        {
            IsTransitioning.Value = false;
        }

    }
}
