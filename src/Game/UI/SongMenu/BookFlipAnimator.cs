/*
 * Animates a book page that flips 180 degrees around its local x axis with DOTween, and tracks
 * whether it is closed, opening, open or closing. Open and Close are coroutines that set the
 * pending state, run the rotation and then set the final state; other callers can wait for them
 * through SetOpen or WaitReady. Each frame the page's world angle decides which face image is
 * shown and the sign of SortingOrder. The frame also checks the top UI raycast hit and tilts the
 * page slightly on hover. Notes are hidden and then grown back by PrepareAppearNote and
 * AnimateNoteAppear.
 */
using System.Collections;
using DG.Tweening;
using Game.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI.SongMenu
{
    public class BookFlipAnimator : MonoBehaviour
    {
        private enum StateMachine
        {
            Closed,
            Opening,
            Open,
            Closing
        }

        [Header("References")]
        public RectTransform Flippable;
        public Image FrontImage;
        public Image BackImage;
        public RectTransform Button;
        public RectTransform[] Notes;

        [Header("Sorting Order")]
        public int FlippableIndex;
        /// <summary>
        /// Holds FlippableIndex while the front face shows and its negative while the back shows.
        /// </summary>
        public int SortingOrder { get; private set; }

        [Header("AnimationParameters")]
        public float Timing = 0.3f;

        [Header("Sounds")]
        public AudioInfo OpenSound;
        public AudioInfo CloseSound;

        private StateMachine state;
        public bool IsOpen { get { return state == StateMachine.Open; } }
        public bool IsPending { get { return state == StateMachine.Opening || state == StateMachine.Closing; } }

        /// <summary>
        /// startAngles is the closed pose read in Awake. destinationAngles is the pose actually
        /// reached when opening finishes, and both the hover tilt and Close rotate from it.
        /// </summary>
        Vector3 startAngles;
        Vector3 destinationAngles;

        bool focus;
        /// <summary>
        /// Holds the running hover or open tween so that a new one can kill it first instead of
        /// fighting it.
        /// </summary>
        Tweener currentAnimation;
        private Canvas canvas;

        private void Awake()
        {
            startAngles = Flippable.localEulerAngles;
            canvas = GetComponentInParent<Canvas>();
        }

        private void Update()
        {
            // Unity keeps the x angle within ±90, so a turn past 90 around x shows up as y near
            // 180; y therefore tells which face points out. For example, y = 180 shows the back
            // and sets SortingOrder to -FlippableIndex.
            var front = Flippable.eulerAngles.y <= 90;
            FrontImage.gameObject.SetActive(front);
            BackImage.gameObject.SetActive(!front);

            if (!front)
            {
                SortingOrder = -FlippableIndex;
            }
            else
            {
                SortingOrder = FlippableIndex;
            }

            UpdateFocus();
        }
        /// <summary>
        /// Uses only the topmost raycast hit. It counts the button or any descendant of this
        /// object, and calls OnFocus or OnBlur only when the focus actually changes.
        /// </summary>
        private void UpdateFocus()
        {
            var raycastResults = EventSystemUtilities.RaycastedResults;
            var focused = raycastResults.Count > 0 ? raycastResults[0].gameObject : null;
            if (focused != null && (Button.gameObject == focused || focused.transform.IsChildOf(transform)))
            {
                if (!focus) OnFocus();
            }
            else
            {
                if (focus) OnBlur();
            }
        }


        /// <summary>
        /// Call this before AnimateNoteAppear: it refreshes the note's contents and shrinks it to
        /// zero, so the note grows from nothing.
        /// </summary>
        internal void PrepareAppearNote(int noteID)
        {
            var note = Notes[noteID];
            foreach (var item in note.GetComponentsInChildren<MimeDex.EventSystem.IRefreshable>())
            {
                item.Refresh();
            }
            note.localScale = Vector3.zero;
        }

        internal IEnumerator AnimateNoteAppear(int noteID)
        {
            var tween = Notes[noteID].DOScale(Vector3.one, 0.5f);
            yield return tween.WaitForCompletion();
        }

        /// <summary>
        /// Tilts the page 10 degrees past its resting pose over 0.1 seconds. This is skipped while
        /// a flip is running, so a hover cannot interrupt one.
        /// </summary>
        public void OnFocus()
        {
            if (IsPending) return;
            if (currentAnimation != null) currentAnimation.Kill();
            focus = true;
            currentAnimation = Flippable.DOLocalRotate(state == StateMachine.Closed ? startAngles + Vector3.right * 10 : destinationAngles + Vector3.right * 10, 0.1f);
        }
        public void OnBlur()
        {
            if (IsPending) return;
            if (currentAnimation != null) currentAnimation.Kill();
            focus = false;
            currentAnimation = Flippable.DOLocalRotate(state == StateMachine.Closed ? startAngles : destinationAngles, 0.1f);
        }
        /// <summary>
        /// Fire-and-forget entry point; it works only from Closed.
        /// </summary>
        public void OnOpen()
        {
            if (state != StateMachine.Closed) return;
            StartCoroutine(Open());
        }

        public IEnumerator WaitReady()
        {
            if (state == StateMachine.Closing || state == StateMachine.Opening)
            {
                yield return new WaitWhile(() => state == StateMachine.Closing || state == StateMachine.Opening);
            }
        }

        /// <summary>
        /// Opens only from Closed and closes only from Open, and any other combination is a no-op.
        /// In every case the coroutine also waits at least one frame.
        /// </summary>
        public IEnumerator SetOpen(bool value)
        {
            if (state == StateMachine.Closed && value)
            {
                yield return StartCoroutine(Open());
            }
            else if (state == StateMachine.Open && !value)
            {
                yield return StartCoroutine(Close());
            }
            yield return 0;
        }

        public IEnumerator Open()
        {
            state = StateMachine.Opening;
            if (currentAnimation != null) currentAnimation.Kill();
            OpenSound.Play();
            // RotateMode.Fast turns the 180 degrees along the shortest path.
            currentAnimation = Flippable.DOLocalRotate(startAngles + Vector3.right * 180f, Timing, RotateMode.Fast);
            yield return currentAnimation.WaitForCompletion();
            state = StateMachine.Open;
            // Read only after the tween completes, so later tilts and the closing turn start from
            // the pose the page actually reached.
            destinationAngles = Flippable.localEulerAngles;
        }
        public IEnumerator Close()
        {
            state = StateMachine.Closing;
            CloseSound.Play();
            // Turns a further 180 degrees from the opened pose rather than back to startAngles.
            var destRotation = Flippable.DOLocalRotate(destinationAngles + Vector3.right * 180, Timing, RotateMode.Fast);
            yield return destRotation.WaitForCompletion();
            state = StateMachine.Closed;
        }

    }
}
