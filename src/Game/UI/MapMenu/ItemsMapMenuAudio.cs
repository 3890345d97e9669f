/*
 * Plays menu sounds in answer to bus events. It plays the open sound on OpenMenu, the pick sound
 * on SelectItem and the release sound on UnselectItem. ToggleItemsMenu, which the menu dispatches
 * when closing, plays the close sound. All events are ignored while the game is idling.
 */
using MimeDex.EventSystem;
using Game.Utilities;
using UnityEngine;

namespace Game.UI.MapMenu
{
    public class ItemsMapMenuAudio : MonoBehaviour
    {
        [Header("Sounds")]
        public AudioInfo openSound;
        public AudioInfo closeSound;
        public AudioInfo pickSound;
        public AudioInfo releaseSound;

        void OnEnable()
        {
            GameEventBus.OnEvent += OnEvent;
        }

        void OnDisable()
        {
            GameEventBus.OnEvent -= OnEvent;
        }

        void OnEvent(GameEventBus.EventNames name, Params parameters)
        {
            if (GameStateHandler.IsIdling)
            {
                return;
            }

            if (name == GameEventBus.EventNames.OpenMenu)
            {
                openSound.Play();
            }
            else if (name == GameEventBus.EventNames.SelectItem)
            {
                pickSound.Play();
            }
            else if (name == GameEventBus.EventNames.UnselectItem)
            {
                // The release sound plays only for a positive id. An id of 0 or below stays
                // silent.
                if (parameters.Get<int>("id") > 0)
                {
                    releaseSound.Play();
                }
            }
            else if (name == GameEventBus.EventNames.ToggleItemsMenu)
            {
                closeSound.Play();
            }
        }
    }
}
