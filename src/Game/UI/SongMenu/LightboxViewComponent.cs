/*
 * Shows the lightbox for one collectible, driven by the Selected prop on the shared menu props.
 * When Selected becomes 0 or more, it fills in the icon and translated description and plays the
 * appear sequence. When Selected becomes -1, it plays the disappear sequence; either way it then
 * calls service.Ready. Close asks the service to return to Collectibles, and the Awake
 * subscription answers that transition by sending Selected -1, which CollectiblesController writes
 * back to close the view.
 */
using System.Linq;
using MimeDex.EventSystem;
using MimeDex.Extensions;
using Game.Utilities;
using Game.Utilities.StateX;
using Game.Utilities.View;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI.SongMenu
{
    public class LightboxViewComponent : ViewComponent, IComponentReadyReceiver, ITranslatable
    {
        [SerializeField]
        protected Image Icon;
        [SerializeField]
        protected TextMeshProUGUI Description;

        [SerializeField]
        protected UnityEventSequence OnAppear;
        [SerializeField]
        protected UnityEventSequence OnDisappear;

        public int ID
        {
            get { return GetProp<int>("Selected"); }
        }

        readonly SongMenuService service = StateManager.Put<SongMenuService>();

        MimeDex.EventSystem.InventoryDatabase.Collectible Current;

        void Awake()
        {
            // Leaving the lightbox sends -1 through the controller, which sets Data.Selected and
            // in turn triggers the disappear path in OnSelectedChanged.
            service.Status.Pairwise().Where(changes => changes.Previous == SongMenuStatus.Lightbox && changes.Current == SongMenuStatus.Collectibles)
                .Subscribe(s => Dispatch("Selected", -1))
                .AddTo(this);
        }

        public void OnReady()
        {
        }

        [Watch("Selected")]
        void OnSelectedChanged(int newValue, int oldValue)
        {
            // Setup runs before the appear sequence, so the icon and text are in place when it
            // becomes visible.
            if (newValue >= 0)
            {
                SetupInformation();
                TimedActionSequence.Start(this, OnAppear.Invoke(), () =>
                {
                    service.Ready();
                });
            }
            else
            {
                TimedActionSequence.Start(this, OnDisappear.Invoke(), () =>
                {
                    service.Ready();
                });
            }
        }

        void SetupInformation()
        {
            Current = MimeDex.EventSystem.InventoryDatabase.Instance.Collectibles.First(e => e.ID == ID);
            Icon.sprite = Current.Icon;
            // The translation key is the collectible's name followed by "/Description".
            Description.text = this.Translation($"{Current.Name}/Description");
        }

        public void Close()
        {
            service.OpenCollectibles();
        }
    }
}
