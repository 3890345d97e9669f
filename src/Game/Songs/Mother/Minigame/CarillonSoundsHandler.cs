/*
 * Plays feedback sounds for the carillon puzzle. The first time the shared service's status is
 * Tutorial or Playing, it subscribes to gear dragging, joint placement and removal, each grid
 * item's angle and conflicts. All of these subscriptions end with this component. Later status
 * changes add no further subscriptions.
 */
using System;

using Game.Utilities;

using UniRx;

using UnityEngine;

using Random = UnityEngine.Random;
using Game.Utilities.StateX;

namespace Game.Songs.Mother.Minigame
{
    public class CarillonSoundsHandler : MonoBehaviour
    {
        [SerializeField] protected AudioInfo grabSound;
        [SerializeField] protected AudioInfo putSound;
        [SerializeField] protected AudioInfo releaseSound;
        [SerializeField] protected AudioInfo rotateSound;
        [SerializeField] protected AudioInfo stuckSound;
        [SerializeField] protected AudioInfo rotateResetSound;
        private readonly CarillonService service = StateManager.Put<CarillonService>();

        // Start is called before the first frame update
        private void Start()
        {
            // Debouncing stops rapid angle updates from retriggering the rotation sounds every few
            // frames.
            rotateResetSound.DebounceTime = 0.05f;
            rotateSound.DebounceTime = 0.05f;

            this.service.Status
                    .Where(e => e == Statuses.Tutorial || e == Statuses.Playing)
                    .Take(1)
                    .Subscribe(e => {
                        this.service.DraggingGear
                        .Subscribe(OnDragging)
                        .AddTo(this);

                        this.service.Grid.OnJointPlaced
                        .Subscribe(OnPlaced)
                        .AddTo(this);

                        this.service.Grid.OnJointUnplaced
                        .Subscribe(OnUnplaced)
                        .AddTo(this);

                        // Only items in the grid at this moment get angle subscriptions.
                        foreach (var item in service.Grid.Items)
                        {
                            // Pairwise emits the previous and current angle together, so the first
                            // angle value plays no sound.
                            item.AngleObs
                            .Pairwise()
                            .Subscribe(OnChangeAngle)
                            .AddTo(this);
                        }

                        this.service.OnConflict
                        .Subscribe(OnConflict)
                        .AddTo(this);
                    })
                    .AddTo(this);
        }

        private void OnChangeAngle(Pair<float> pair)
        {
            // A jump of more than 270 degrees counts as a wrap-around reset. For example, 315 to 0
            // is a jump of 315 and plays the reset sound, while 90 to 180 plays the normal
            // rotation sound.
            if (Mathf.Abs(pair.Current - pair.Previous) > 270)
            {
                rotateResetSound.Play();
                return;
            }

            rotateSound.Play();
        }

        private void OnPlaced(PlacedJointGear obj)
        { 
            putSound.Play();
        }

        private void OnUnplaced(PlacedJointGear obj)
        {
            releaseSound.Play();
        }

        private void OnDragging(IJointGear gear)
        {
            // A null gear means the drag ended, so the release sound plays, the same sound used
            // for unplacing.
            if (gear == null)
            {
                releaseSound.Play();
                return;
            }

            grabSound.Play();
        }

        private void OnConflict(float conflict)
        {
            stuckSound.Play();
        }
    }
}
