/*
 * Drives a demo end screen. Show is callable from the event system: it displays the cursor, plays
 * AppearSequence and then never completes. The button handlers open the store page through the
 * Steam overlay or, failing that, the browser; open the community page; or play DisappearSequence.
 */
using System.Collections;
using MimeDex.EventSystem;
using MimeDex.Extensions;
using Game.UI;
using UnityEngine;
using UnityEngine.Events;

namespace Game.Gameplay
{
    
    public class DemoController : MonoBehaviour, IEventCallable
    {
        private const uint SteamAppId = 0;

        public UnityEventSequence AppearSequence;
        public UnityEventSequence DisappearSequence;

        /// <summary>
        /// The cursor is shown again after the sequence in case the sequence hid it. The endless
        /// loop keeps the coroutine alive, so any caller waiting on it never resumes.
        /// </summary>
        [EventCallable] IEnumerator Show()
        {
            GlobalBehaviour<CursorHelper>.Instance.Show();
            yield return StartCoroutine(AppearSequence.Invoke());
            GlobalBehaviour<CursorHelper>.Instance.Show();

            while (true) yield return null;
        }

        public void ToWishlist()
        {
            try
            {
                Steamworks.SteamFriends.ActivateGameOverlayToStore(new Steamworks.AppId_t(SteamAppId), Steamworks.EOverlayToStoreFlag.k_EOverlayToStoreFlag_None);
                
            }
            catch (System.Exception)
            {
                Application.OpenURL("https://store.steampowered.com/app/{0}".FormatWith(SteamAppId));
            }
        }
        public void ToFeedback()
        {
            Application.OpenURL("https://steamcommunity.com/app/{0}".FormatWith(SteamAppId));
        }
        public void ToTitles()
        {
            // The sequence is started but not awaited, so this handler returns at once.
            StartCoroutine(DisappearSequence.Invoke());
        }
    }

}
