/*
 * Runs the ending song choice. StartChoice fades in the active icons one after another with a
 * sound, makes them interactable, then waits while the CurrentSong condition is zero. Meanwhile a
 * per-frame loop tracks press-and-hold: StartPressing and EndPressing, raised by the icons'
 * events, set the held song ID and restart the timer. Holding long enough writes that ID into
 * CurrentSong, which ends both the loop and the wait. Progress blends the post-process weight, the
 * black cover and the icons' scale, alpha and shake, and releasing eases them back. Song IDs are
 * one-based, so choice index i is ID i+1.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Rendering.PostProcessing;
using Game.UI;
using Game.Utilities;
using MimeDex.EventSystem;
using MimeDex.Extensions;
using MimeDex;

namespace Game.Gameplay
{
    public class EndingChoice : MonoBehaviour, IEventCallable
    {
        [SerializeField]
        protected GameObject choiceTransform;
        [SerializeField]
        [HavingComponents(typeof(Animator), typeof(UnityEngine.UI.Button))]
        protected EndingChoiceIcon[] choices;
        [SerializeField]
        protected PostProcessVolume Volume;
        [Header("Black cover")]
        [SerializeField]
        protected SpriteRenderer Black;
        [SerializeField]
        protected Color BlackTargetColor;
        [SerializeField]
        protected float TotalPressingTimeToConfirm = 4f;
        [Header("Audio")]
        [SerializeField]
        protected AudioInfo appearSound;
        [SerializeField]
        protected AudioInfo pressingSound;
        [SerializeField]
        protected AudioSource audioSource;

        /// <summary>
        /// Taken from the CursorHelper object in Awake; it shows notes on hover in mouse mode and
        /// hides them once a choice is confirmed.
        /// </summary>
        private SongCursorController songCursor;
        /// <summary>
        /// Zero means nothing is held; any other value is the one-based song ID of the icon being
        /// pressed.
        /// </summary>
        private int pressingSongID;
        /// <summary>
        /// Time.time at the last press or release; hold progress is measured from it.
        /// </summary>
        private float timeCounter;
        private Color blackInitialColor;
        /// <summary>
        /// Set once a choice is confirmed, so a later release no longer stops the audio source.
        /// </summary>
        private bool isComplete;

        private void Awake()
        {
            songCursor = GlobalBehaviour<CursorHelper>.Instance.GetComponent<SongCursorController>();
            // Kept so the cover can blend from this colour while held and ease back to it on
            // release.
            blackInitialColor = Black.color;
        }

        [EventCallable(null)]
        protected IEnumerator StartChoice()
        {
            choiceTransform.SetActive(true);

            for (int i = 0; i < choices.Length; i++) {
                EndingChoiceIcon icon = choices[i];
                if(icon.gameObject.activeInHierarchy) {
                    icon.Alpha = 0;
                    icon.Interactable = false;
                    // Each icon starts 0.3 s after the previous one; for example, the third icon
                    // (i = 2) begins its one-second fade at 0.6 s, and the last icon's appear
                    // sound plays at half volume.
                    icon.Appear(i * 0.3f);
                    float volumeMultiplier = i == choices.Length - 1 ? 0.5f : 1f;
                    this.Invoke(() => {
                        appearSound.Play(null, volumeMultiplier);
                    }, i * 0.3f);
                }
            }

            // Waits for every staggered fade to finish; with four choices that is 1 + 4 * 0.3 =
            // 2.2 s, covering the last delay of 0.9 s plus the 1 s fade.
            yield return new WaitForSeconds(1 + choices.Length * 0.3f);

            foreach(EndingChoiceIcon icon in choices) {
                if (icon.gameObject.activeInHierarchy)
                    icon.Interactable = true;
            }

            // In joypad mode a selected button is needed, because icons only react to Submit while
            // they are the selected object.
            if (IControl.Mode == IControl.Modes.Joypad)
                choices[0].Select();

            StartCoroutine(SelectionAnimateLoop());

            // CompleteSelectionAnimation writes a nonzero CurrentSong, which ends this wait.
            yield return new WaitWhile(() => ConditionParser.ParseExpression("CurrentSong==0"));

            // Converts the one-based song value back to a choice index; for example, CurrentSong 2
            // gives index 1, which grows while the others fade.
            int songID = ConditionParser.Parse("CurrentSong").Evaluate() - 1;

            for (int i = 0; i < choices.Length; i++) {
                EndingChoiceIcon icon = choices[i];
                if(icon.gameObject.activeInHierarchy) {
                    icon.Disable();
                    if (songID == i) {
                        icon.GetBigger();
                    } else {
                        icon.Disappear();
                    }
                }
            }

            yield return new WaitForSeconds(2);
            choiceTransform.SetActive(false);
        }

        IEnumerator SelectionAnimateLoop()
        {
            while (ConditionParser.ParseExpression("CurrentSong==0")) {
                if (pressingSongID == 0) {
                    UpdateResetWhileNotPressing();
                } else {
                    // Progress is elapsed hold time over the confirm time; with the default 4 s,
                    // holding 3.68 s reaches 0.92 and confirms, so the blend never reaches its
                    // full target.
                    float progress = (Time.time - timeCounter) / TotalPressingTimeToConfirm;
                    if (progress >= 0.92f) {
                        CompleteSelectionAnimation();
                        // The loop also ends on its own once CurrentSong becomes nonzero, so no
                        // further easing runs after confirmation.
                        break;
                    }

                    UpdateChoicesWhilePressing(progress);
                }
                yield return null;
            }
        }

        void CompleteSelectionAnimation()
        {
            isComplete = true;

            songCursor.HideNotes();

            // Evaluating this assignment stores the held ID in CurrentSong; both the selection
            // loop and StartChoice's wait depend on it.
            ConditionParser.Parse($"CurrentSong={pressingSongID}").Evaluate();
            // The ID is one-based, so subtracting one gives the index of the held icon.
            choices[pressingSongID - 1].Sing();
        }

        void UpdateChoicesWhilePressing(float progress)
        {
            Volume.weight = Mathf.Lerp(0, 1f, progress);

            Black.color = Color.Lerp(blackInitialColor, BlackTargetColor, progress);

            for (int i = 0; i < choices.Length; i++) {
                EndingChoiceIcon choice = choices[i];
                if (choice.gameObject.activeInHierarchy) {
                    // The held icon shakes, shows particles and grows toward 1.5x, while the
                    // others shrink toward 0.8x and fade; at progress 0.5 that gives 1.25x for the
                    // held icon and 0.9x with alpha 0.5 for the others.
                    if (pressingSongID == i+1) {
                        choice.Shake = progress;
                        choice.ParticleColor = Color.Lerp(new Color(1f, 1f, 1f, 0f), Color.white, progress);
                        choice.Scale = Vector3.Lerp(Vector3.one, Vector3.one * 1.5f, progress);
                    } else {
                        choice.Scale = Vector3.Lerp(Vector3.one, Vector3.one * 0.8f, progress);
                        choice.Alpha = Mathf.Lerp(1, 0f, progress);
                    }
                }
            }
        }

        void UpdateResetWhileNotPressing()
        {
            // Everything eases back toward rest at 5 units per second, so a released hold fades
            // out smoothly instead of snapping back.
            foreach(EndingChoiceIcon choice in choices) {
                if (choice.gameObject.activeInHierarchy) {
                    choice.Shake = 0;
                    choice.ParticleColor = Vector4.MoveTowards(choice.ParticleColor, new Color(1f, 1f, 1f, 0f), Time.deltaTime * 5f);
                    choice.Alpha = Mathf.MoveTowards(choice.Alpha, 1, Time.deltaTime * 5f);
                    choice.Scale = Vector3.MoveTowards(choice.Scale, Vector3.one, Time.deltaTime * 5f);
                    Volume.weight = Mathf.MoveTowards(Volume.weight, 0, Time.deltaTime * 5f);
                    Black.color = Vector4.MoveTowards(Black.color, blackInitialColor, Time.deltaTime * 5f);
                }
            }
        }

        public void StartPressing(int songID)
        {
            pressingSound.Play(audioSource);
            // Restarting the timer on each press means a new hold always starts again from zero
            // progress.
            timeCounter = Time.time;
            pressingSongID = songID;
        }

        public void EndPressing()
        {
            if (!isComplete)
                audioSource.Stop();
            timeCounter = Time.time;
            // Clearing the ID sends the loop back to the easing branch on its next frame.
            pressingSongID = 0;
        }

        public void IconPointerEnter(int songID)
        {
            // Hover notes apply only to pointer input, so joypad mode ignores these events.
            if (IControl.Mode == IControl.Modes.Joypad)
                return;

            songCursor.ShowNotes();
        }

        public void IconPointerExit(int songID)
        {
            if (IControl.Mode == IControl.Modes.Joypad)
                return;

            songCursor.HideNotes();
        }

        private void Update()
        {
            // In mouse mode the UI selection is cleared every frame, so a button selected earlier
            // does not stay selected.
            if (IControl.Mode == IControl.Modes.MouseKeyboard) {
                UnityEngine.EventSystems.EventSystem.current?.SetSelectedGameObject(null);
            }
        }
    }
}
