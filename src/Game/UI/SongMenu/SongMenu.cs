/*
 * Top-level song menu behaviour. When the shared SongMenuService moves from Closed to Open, it
 * switches the game to the menu state and fires OnOpen; CloseMenu returns the game to gameplay. It
 * also plays single note sounds from a serialized dictionary of note IDs to clips. While enabled,
 * it listens for note unlock events and, if the option allows, plays an unlock animation through
 * the SongMenuInteractions reference. The service is obtained through StateManager.Put, the same
 * call the other song menu classes use.
 */
using System.Collections;
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UniRx;
using Game.Audio;
using MimeDex.Extensions;
using MimeDex.EventSystem;
using Game.Utilities;
using Game.Utilities.StateX;
using static SaveSyncManager;
using DG.Tweening;

namespace Game.UI.SongMenu
{
    /// <summary>
    /// Serializable mapping from note IDs to audio clips, so the mapping can be edited in the
    /// inspector.
    /// </summary>
    [System.Serializable]
    public class NotesDictionary : Unity.CustomSerialization.SerializableDictionary<int, AudioClip> { }

    public class SongMenu : MonoBehaviour
    {
        /// <summary>
        /// State variable that Sing sets to the chosen song ID.
        /// </summary>
        public int SongVariableID = StateVariables.SongId;

        /// <summary>
        /// Unlock event IDs are counted relative to this value before they are split into song and
        /// note.
        /// </summary>
        public int BaseSongID = 1;

        public SongMenuInteractions Menu;

        public NotesDictionary Notes;

        public UnityEvent OnOpen;

        public UnityEvent OnClose;


        [Obsolete]
        public void Sing(int songID)
        {
            OnClose.Invoke();
            Global<GameStateHandler>.Instance.SetVariable(SongVariableID, songID);
            GameEventBus.DispatchEvent(
                GameEventBus.EventNames.FF_SONG,
                Params.Put(
                    "id", songID
                )
            );
        }

        [Obsolete]
        public void BackToTitles()
        {
            if (GameOptions.AutoSave)
            {
                Save();
            }
            UILoader.DestroyAllImmediate();
            GlobalBehaviour<AudioManager>.Instance.Kill();
            SceneManager.LoadScene("TitleScreen");
        }

        void Awake()
        {
            // Pairwise emits only from the second value onwards, so the initial Closed value alone
            // never opens the menu. Only a step from Closed to Open calls RunOpenMenu; returning
            // to Open from Collectibles or Lightbox does not. AddTo disposes the subscription when
            // this object is destroyed.
            service.Status
                .Pairwise()
                .Where(changes => changes.Current == SongMenuStatus.Open && changes.Previous == SongMenuStatus.Closed)
                .Subscribe(RunOpenMenu)
                .AddTo(this);
        }

        void OnEnable()
        {
            GameEventBus.OnEvent += GameEventBus_OnEvent;
        }

        void OnDisable()
        {
            GameEventBus.OnEvent -= GameEventBus_OnEvent;
        }

        void GameEventBus_OnEvent(GameEventBus.EventNames type, Params args)
        {
            if (type != GameEventBus.EventNames.UNLOCK_NOTE)
            {
                return;
            }

            if (!GameOptions.AnimationOnNoteUnlock)
            {
                return;
            }

            // IDs are grouped in tens per song, counted from BaseSongID. For example, with
            // BaseSongID 1, ID 24 gives offset 23 and song index 2. The note index comes from
            // DivMod(10) on the same offset.
            int raw = args.Get<int>("ID");

            int rawSongIndex = raw - BaseSongID;
            int songIndex = rawSongIndex/10;
            int noteIndex = rawSongIndex.DivMod(10);
            StartCoroutine(UnlockNote(songIndex, noteIndex));
        }

        public void CloseMenu()
        {
            // Only the ONMENU state is turned back to GAMEPLAY, so closing during any other state
            // leaves that state unchanged. OnClose fires either way.
            if (Global<GameStateHandler>.Instance.State == GAMESTATES.ONMENU)
            {
                Global<GameStateHandler>.Instance.State = GAMESTATES.GAMEPLAY;
            }
            OnClose.Invoke();
        }

        private void RunOpenMenu(UniRx.Pair<SongMenuStatus> status)
        {
            // Mirrors CloseMenu: only GAMEPLAY is switched to ONMENU, while OnOpen and
            // OPEN_MISSIONS fire regardless of the state.
            GameStateUtils.ClearSelectionAndCursor();
            if (Global<GameStateHandler>.Instance.State == GAMESTATES.GAMEPLAY)
            {
                Global<GameStateHandler>.Instance.State = GAMESTATES.ONMENU;
            }
            OnOpen.Invoke();
            GameEventBus.DispatchEvent(GameEventBus.EventNames.OPEN_MISSIONS);
        }

        /// <summary>
        /// Assigned at construction, so it is ready before Awake subscribes to its Status.
        /// </summary>
        private readonly SongMenuService service = StateManager.Put<SongMenuService>();

        public void SingSingleNote(int noteID)
        {
            // A note ID missing from the dictionary only logs a warning and plays no sound.
            if (Notes.ContainsKey(noteID))
            {
                GlobalBehaviour<AudioManager>.Instance.PlaySound(Notes[noteID]);
            }
            else
            {
                Debug.LogWarningFormat("Missing sound for note {0}", noteID);
            }
        }

        IEnumerator UnlockNote(int songID, int noteID)
        {
            // Without a Menu reference there is nothing to animate, so the error is logged and the
            // coroutine stops.
            if (Menu == null)
            {
                Debug.LogError(Menu);
                yield break;
            }

            yield return null;
            Menu.gameObject.SetActive(true);
            // The sequence prepares the note on the song's page, plays the open sequence, waits 1
            // s, flips pages to the song, animates the note, waits 1 s, closes, and then announces
            // NOTE_UNLOCKED_FLIP with both indices. This path calls no SongMenuService method.
            Menu.PrepareAppearNote(songID, noteID);
            yield return StartCoroutine(Menu.OnOpenSequence.Invoke());
            yield return new WaitForSeconds(1);
            yield return StartCoroutine(Menu.HandleShowingFlippables(songID));
            yield return StartCoroutine(Menu.AnimateNoteAppear(songID, noteID));

            yield return new WaitForSeconds(1);
            yield return StartCoroutine(Menu.OnCloseSequence.Invoke());
            
            Menu.OnAfterClose.Invoke();

            GameEventBus.DispatchEvent(
                GameEventBus.EventNames.NOTE_UNLOCKED_FLIP,
                Params.Put(
                    "songID", songID,
                    "noteID", noteID
                )
            );
        }
    }
}
