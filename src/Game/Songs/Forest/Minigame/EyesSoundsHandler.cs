/*
 * Plays sounds for eye changes. It waits for the first Playing or Tutorial status, then subscribes
 * once to grid changes and to Success. On each change it counts the active eyes, sets the
 * animator's IsActive flag, and plays the activate or deactivate sound when the count rises or
 * falls.
 */
using System.Linq;
using Game.Utilities;
using Game.Utilities.StateX;
using UniRx;
using UnityEngine;

namespace Game.Songs.Forest.Minigame
{
    public class EyesSoundsHandler : MonoBehaviour
    {
        private readonly EyesService service = StateManager.Put<EyesService>();

        [SerializeField] protected AudioInfo activateSound;
        [SerializeField] protected AudioInfo deactivateSound;

        [SerializeField] protected Animator sound;
        private int activeEyesCount;

        void Start()
        {
            // Take(1) makes the inner subscriptions happen once even if the status later returns
            // to Playing.
            service.Status.Where(e => e == Statuses.Playing || e == Statuses.Tutorial).Take(1)
                .Subscribe(e =>
                {
                    service.Grid.OnChanged
                        .Subscribe(OnGridChanged)
                        .AddTo(this);

                    service.Status.Where(s=>s==Statuses.Success)
                        .Subscribe(OnComplete).AddTo(this);
                }).AddTo(this);
        }

        private void OnComplete(Statuses status)
        {
            // Reaching Success silences the looping state whatever the eye count is.
            sound.SetBool("IsActive", false);
        }

        private void OnGridChanged(IGridItem item)
        {
            var value = service.Grid.ActiveEyes.Count();
            sound.SetBool("IsActive",value>0);
            // The count starts at 0. Going from 1 to 2 plays the activate sound, while a change
            // that leaves the count at 2, such as a wall or lit cell updating, plays nothing.
            if (activeEyesCount < value)
            {
                activateSound.Play( null, 1);
            }
            else if (activeEyesCount > value)
            {
                deactivateSound.Play(null, 1);
            }

            activeEyesCount = value;
        }

    }
}
