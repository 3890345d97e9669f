/*
 * Builds the collectible lists from database "C" and binds them, together with one shared
 * CollectiblesMenuProps, to the list, preview and lightbox views. The first 20 entries, sorted by
 * Order, become the normal collectibles, and the next 4 become special ones. Selection events from
 * both lists and from the lightbox go through one handler that writes Data.Selected and opens the
 * lightbox. Status transitions of SongMenuService between Open and Collectibles run the open or
 * close event sequence, then set Data.Open and call service.Ready. OnDestroy undoes each binding
 * and handler.
 */
using System.Linq;
using MimeDex.EventSystem;
using MimeDex.Extensions;
using Game.Utilities.StateX;
using Game.Utilities.View;
using UniRx;
using UnityEngine;

namespace Game.UI.SongMenu
{
    public class CollectiblesController : MonoBehaviour
    {
        public ListViewComponentRef CollectiblePreviewComponentRef;
        public ListViewComponentRef CollectibleComponentRef;
        public ListViewComponentRef SpecialCollectibleComponentRef;
        public ViewComponentRef LightboxComponentRef;

        [Header("Open and close events")]
        public UnityEventSequence OnOpenSequence;
        public UnityEventSequence OnCloseSequence;
        readonly CollectiblesMenuProps Data = new CollectiblesMenuProps();

        const int COLLECTIBLES_COUNT = 20;
        const int ENDINGS_COUNT = 4;

        ObservableList<PropsData> Collectibles;
        ObservableList<PropsData> SpecialCollectibles;


        readonly SongMenuService service = StateManager.Put<SongMenuService>();
        /// <summary>
        /// Delegates are cached once, so every transition reuses them instead of allocating new
        /// ones.
        /// </summary>
        System.Action setOpenedCache;
        System.Action setClosedCache;

        void Awake()
        {
            setOpenedCache = SetOpened;
            setClosedCache = SetClosed;

            var allCollectibles = BuildCollectibles().ToList();
            // Only the regular 20 are reordered by Order; the specials keep database order. With
            // 24 entries the split is 20 and 4; with 20 or fewer, the special list is empty.
            Collectibles = new ObservableList<PropsData>(allCollectibles.Take(COLLECTIBLES_COUNT).OrderBy(c => c.Get<int>("Order")));
            SpecialCollectibles = new ObservableList<PropsData>(allCollectibles.Skip(COLLECTIBLES_COUNT).Take(ENDINGS_COUNT));

            CollectibleComponentRef.Bind(Collectibles, Data);
            CollectibleComponentRef.OnEvent += CollectibleComponentRef_OnEvent;
            SpecialCollectibleComponentRef.Bind(SpecialCollectibles, Data);
            SpecialCollectibleComponentRef.OnEvent += CollectibleComponentRef_OnEvent;
            // The preview shares the regular list but has no event handler, so it cannot change
            // the selection.
            CollectiblePreviewComponentRef.Bind(Collectibles, Data);
            LightboxComponentRef.Bind(Data);
            LightboxComponentRef.OnEvent += LightboxComponentRef_OnEvent;

            // Open transition
            service.Status.Pairwise().Where(changes => changes.Previous == SongMenuStatus.Open && changes.Current == SongMenuStatus.Collectibles)
                .Subscribe(s => TimedActionSequence.Start(this, OnOpenSequence.Invoke(), setOpenedCache))
                .AddTo(this);
            // Close transition
            service.Status.Pairwise().Where(changes => changes.Previous == SongMenuStatus.Collectibles && changes.Current == SongMenuStatus.Open)
                .Subscribe(s => TimedActionSequence.Start(this, OnCloseSequence.Invoke(), setClosedCache))
                .AddTo(this);
        }

        private System.Collections.Generic.IEnumerable<PropsData> BuildCollectibles()
        {
            return DatabaseOptions.Entries["C"].GetDatabase().Select(c => new CollectibleProps(c));
        }
        /// <summary>
        /// The row index is dropped, because the event value already carries the collectible ID.
        /// </summary>
        private void CollectibleComponentRef_OnEvent(int index, string key, object value)
        {
            LightboxComponentRef_OnEvent(key, value);
        }

        void LightboxComponentRef_OnEvent(string key, object value)
        {
            if (key == "Selected")
            {
                // The value must be a boxed int, or the cast throws. -1 clears the selection
                // without opening the lightbox.
                int valueInt = (int)value;
                Data.Selected = valueInt;
                if (valueInt != -1)
                {
                    service.OpenLightbox();
                }
            }
        }

        private void OnDestroy()
        {
            CollectibleComponentRef.Unbind(Collectibles);
            CollectibleComponentRef.OnEvent -= CollectibleComponentRef_OnEvent;
            SpecialCollectibleComponentRef.Unbind(SpecialCollectibles);
            SpecialCollectibleComponentRef.OnEvent -= CollectibleComponentRef_OnEvent;
            CollectiblePreviewComponentRef.Unbind(Collectibles);
            LightboxComponentRef.Unbind(Data);
            LightboxComponentRef.OnEvent -= LightboxComponentRef_OnEvent;
        }

        /// <summary>
        /// Reached only after the open sequence finishes; calling Ready ends the transition in the
        /// service.
        /// </summary>
        private void SetOpened()
        {
            Data.Open = true;
            service.Ready();
        }
        private void SetClosed()
        {
            Data.Open = false;
            service.Ready();
        }

        public void Open()
        {
            service.OpenCollectibles();
        }
        public void Close()
        {
            service.CloseCollectibles();
        }
    }
}
