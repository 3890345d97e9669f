/*
 * Drives the song menu's book pages and its open and close sequences, and calls the service's
 * Ready when an open or close transition finishes. A UIBlocker gates interaction: Interactible is
 * true only while the blocker is inactive. Opening runs OnOpenSequence and then unblocks input. A
 * Closed status from the service closes the pages and runs the close sequence. Choosing a song
 * blocks input, closes the menu and raises OnPlaySong. OnSongShow stops the previous tracked page
 * flip before starting a new one, and Update restacks the page transforms by SortingOrder every
 * frame.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using MimeDex.Extensions;
using Game.Utilities.StateX;
using UnityEngine;
using UnityEngine.Events;
using UniRx;

namespace Game.UI.SongMenu
{
    public class SongMenuInteractions : MonoBehaviour
    {
        /// <summary>
        /// UnityEvent that carries the song ID, so handlers can be wired in the inspector.
        /// </summary>
        [Serializable]
        public class SongPlayEvent : UnityEvent<int> { }

        readonly SongMenuService service = StateManager.Put<SongMenuService>();

        [Header("References")]

        public GameObject UIBlocker;

        public BookFlipAnimator[] Flippables;

        public UnityEventSequence OnOpenSequence;

        public UnityEventSequence OnCloseSequence;

        public UnityEvent OnAfterClose;

        public SongPlayEvent OnPlaySong;

        /// <summary>
        /// Copy of Flippables that Update re-sorts. Flippables keeps its own order, so its indices
        /// still match song IDs.
        /// </summary>
        private List<BookFlipAnimator> SortedFlippables;

        private Coroutine flippableRoutine = null;

        /// <summary>
        /// Inverted mapping to the blocker: setting false activates the blocker so it catches
        /// input.
        /// </summary>
        public bool Interactible
        {
            get
            {
                return !UIBlocker.activeSelf;
            }
            set
            {
                UIBlocker.SetActive(!value);
            }
        }

        void Awake()
        {
            SortedFlippables = new List<BookFlipAnimator>(Flippables);
            // ReactiveProperty delivers its current value on subscribe, so RunCloseMenu also runs
            // once from Awake while the status is Closed.
            service.Status
                .Where(e => e == SongMenuStatus.Closed)
                .Subscribe(RunCloseMenu)
                .AddTo(this);
        }

        void Update()
        {
            // The pages are sorted by ascending SortingOrder and each is moved to the last sibling
            // in turn, so the page with the highest SortingOrder ends up drawn on top.
            SortedFlippables.Sort((a, b) => a.SortingOrder - b.SortingOrder);
            foreach (BookFlipAnimator flippable in SortedFlippables)
            {
                flippable.transform.SetAsLastSibling();
            }
        }

        public void OnOpenMenu()
        {
            StartCoroutine(OpenRoutine());
        }

        private void RunCloseMenu(SongMenuStatus status)
        {
            // A close while interaction is disabled plays no sequence; the service is still
            // released from its transition so later status changes are accepted.
            if (!Interactible)
            {
                service.Ready();
                return;
            }
            // Input is blocked before closing so nothing can be picked mid-close, and any running
            // page flip is stopped so it does not compete with the closing flips.
            Interactible = false;

            if (flippableRoutine != null)
            {
                StopCoroutine(flippableRoutine);
            }

            // Two steps go to TimedActionSequence: flipping every page to IsOpen false, then
            // CloseRoutine, which plays the close sequence and calls Ready.
            TimedActionSequence.Start(this,
                HandleShowingFlippables(-1),
                CloseRoutine()
            );
        }

        public void OnSongShow(int number)
        {
            // Ignored while blocked, so page flips cannot start during open, close or play
            // transitions.
            if (!Interactible)
            {
                return;
            }

            if (flippableRoutine != null)
            {
                StopCoroutine(flippableRoutine);
            }
            flippableRoutine = StartCoroutine(HandleShowingFlippables(number));
        }

        public void OnSongPlay(int number)
        {
            // Blocks input, plays the close sequence and then raises OnPlaySong. This path calls
            // no service method.
            Interactible = false;
            StartCoroutine(CloseAndPlayRoutine(number));
        }

        private IEnumerator OpenRoutine()
        {
            yield return StartCoroutine(OnOpenSequence.Invoke());
            Interactible = true;
            // Ready ends the service's transition only after the open sequence finishes, so
            // service requests made in the meantime are refused.
            service.Ready();
        }

        private IEnumerator CloseRoutine()
        {
            yield return StartCoroutine(OnCloseSequence.Invoke());
            OnAfterClose.Invoke();
            service.Ready();
        }

        private IEnumerator CloseAndPlayRoutine(int songID)
        {
            yield return StartCoroutine(OnCloseSequence.Invoke());
            OnPlaySong.Invoke(songID);
        }

        internal void PrepareAppearNote(int songID, int noteID)
        {
            // Flippables is indexed by song ID, so songID must be within the array.
            Flippables[songID].PrepareAppearNote(noteID);
        }
        internal IEnumerator AnimateNoteAppear(int songID, int noteID)
        {
            yield return StartCoroutine(Flippables[songID].AnimateNoteAppear(noteID));
        }

        /// <summary>
        /// Brings the pages to the state for song number: pages 0 to number end with IsOpen true
        /// and later pages with false, while -1 sets every page to false. For example, with 4
        /// pages, number 1 and no page open, the forward loop opens pages 0 and 1, 0.1 s apart. If
        /// page 1 is open and page 2 is not, nothing flips.
        /// </summary>
        internal IEnumerator HandleShowingFlippables(int number)
        {
            // Ensure all controllers are ready
            for (int i = 0; i < Flippables.Length; i++)
            {
                yield return StartCoroutine(Flippables[i].WaitReady());
            }

            Coroutine last = null;

            bool isOpen = number >= 0 && Flippables[number].IsOpen;
            int nextNumber = number + 1;
            if (isOpen)
            {
                // Duplicate pressing, skip animation
                if (nextNumber >= Flippables.Length || !Flippables[nextNumber].IsOpen)
                {
                    yield break;
                }
            }

            // Pages are flipped back to front when a page at or after number + 1 is open or when
            // number is -1, and front to back otherwise, with 0.1 s between flips.
            if (isOpen || number == -1)
            {
                for (int i = Flippables.Length - 1; i >= 0; i--)
                {
                    bool shouldClose = i <= number;
                    if (Flippables[i].IsOpen != shouldClose)
                    {
                        last = StartCoroutine(Flippables[i].SetOpen(shouldClose));
                        yield return new WaitForSeconds(0.1f);
                    }
                }
            }
            else
            {
                for (int i = 0; i < Flippables.Length; i++)
                {
                    bool shouldClose = i <= number;
                    if (Flippables[i].IsOpen != shouldClose)
                    {
                        last = StartCoroutine(Flippables[i].SetOpen(shouldClose));
                        yield return new WaitForSeconds(0.1f);
                    }
                }
            }
            // Waits for the last flip that was started; earlier flips run alongside it. If no flip
            // started, last is null and this waits one frame.
            yield return last;
        }
    }
}
