/*
 * Plays yarn-puzzle sound effects in response to GridService events. Added and popped steps share
 * one handler, which plays the button sound on a button cell and the sewing sound elsewhere.
 * Clears play the sewing sound, teleport activation or cancel plays the teleport sound, and
 * reaching Completed plays the completion sound. Add, pop and clear stay silent while the service
 * is still Initialized.
 */
using Game.Utilities;
using Game.Utilities.StateX;
using UniRx;
using UnityEngine;

namespace Game.Songs.Children
{
    public class YarnSoundsHandler : MonoBehaviour
    {
        
        [SerializeField] protected AudioInfo sewingSound = default;
        [SerializeField] protected AudioInfo buttonSound = default;
        [SerializeField] protected AudioInfo teleportSound = default;
        [SerializeField] protected AudioInfo completeSound = default;

        readonly GridService service = StateManager.Put<GridService>();

        float lastSoundTime;

        void Start()
        {
            service.OnAdd.Subscribe(OnAdd).AddTo(this);
            // Popping a step reuses OnAdd, so undoing a move sounds the same as making it, chosen
            // by the popped cell.
            service.OnPop.Subscribe(OnAdd).AddTo(this);
            service.OnClear.Subscribe(OnClear).AddTo(this);
            service.OnActivateTeleport.Subscribe(OnTeleport).AddTo(this);
            service.OnCancelTeleport.Subscribe(OnTeleport).AddTo(this);
            service.StateChanged.Where(e => service.Status == Statuses.Completed).Subscribe(OnCompleted).AddTo(this);

            // A 0.05 second debounce on the repeated sounds keeps events arriving close together
            // from stacking the same clip.
            sewingSound.DebounceTime = 0.05f;
            buttonSound.DebounceTime = 0.05f;
            teleportSound.DebounceTime = 0.05f;
        }

        void OnClear(UniRx.Unit obj)
        {
            // A clear during initialization is part of setup, not a player action, so it plays
            // nothing.
            if (service.Status == Statuses.Initialized) return;

            sewingSound.Play();
        }

        void OnCompleted(BaseService service)
        {
            completeSound.Play();
        }

        void OnTeleport(GridStep step)
        {
            teleportSound.Play();
        }

        void OnAdd(GridStep step)
        {
            if (service.Status == Statuses.Initialized) return;
            if (service.Grid[step.x, step.y] is YarnButtonPosition)
            {
                buttonSound.Play();
            }
            else
            {
                sewingSound.Play();
            }
        }
    }
}
