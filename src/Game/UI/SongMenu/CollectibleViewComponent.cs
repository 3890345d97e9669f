/*
 * Shows one collectible slot in a list view, using the ID and IsCollected props the list supplies.
 * The icon is visible and the button clickable only when the item is collected, and the watcher
 * keeps both in step as IsCollected changes. Clicking sends a "Selected" event with the ID, but
 * only while the shared SongMenuService is in the Collectibles status.
 */
using System.Linq;
using MimeDex.EventSystem;
using MimeDex.Extensions;
using Game.Utilities;
using Game.Utilities.StateX;
using Game.Utilities.View;
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI.SongMenu
{
    public class CollectibleViewComponent : ViewComponent, IComponentReadyReceiver
    {

        [SerializeField]
        protected Button Button;
        [SerializeField]
        protected Image Icon;

        [SerializeField]
        protected bool Interactible = true;

        public int ID
        {
            get { return GetProp<int>("ID"); }
        }
        public bool IsCollected { get { return GetProp<bool>("IsCollected"); } }
        /// <summary>
        /// LINQ First throws when no collectible in the inventory database has this ID.
        /// </summary>
        public Sprite IconSprite
        {
            get
            {
                return
                    MimeDex.EventSystem.InventoryDatabase.Instance.Collectibles.First(e => e.ID == ID).Icon;
            }
        }
        readonly SongMenuService service = StateManager.Put<SongMenuService>();

        public void OnReady()
        {
            Icon.sprite = IconSprite;
            Icon.enabled = IsCollected;
            // The Interactible flag can disable the button even for a collected item.
            Button.interactable = IsCollected && Interactible;
        }

        [Watch("IsCollected")]
        void OnCollectedChanged(bool newValue, bool oldValue)
        {
            Icon.enabled = IsCollected;
            Button.interactable = IsCollected && Interactible;
        }

        /// <summary>
        /// Ignored during lightbox or transition states, so a click cannot open a second lightbox.
        /// </summary>
        public void Select()
        {
            if (service.Status.Value == SongMenuStatus.Collectibles)
            {
                Dispatch("Selected", ID);
            }
        }
    }
}
