/*
 * Handles song selection in a map menu: the selected song index is stored in the condition
 * variable V[2], and 0 means no song is selected. PlaySong writes the new index there, highlights
 * the matching button, plays a sound and announces the selection on the event bus. Right click,
 * ClearSelectedSong and the state-change handler reset the buttons to their base look. A
 * SongTransformed event starts a timed coroutine that plays a button's "Transform" animation and
 * then asks for the results view. Every change ends with PerformUpdate, which pushes the game
 * state through IDLING back to NORMAL.
 */
using System.Collections;
using System.Collections.Generic;
using MimeDex.EventSystem;
using MimeDex.Extensions;
using Game.Abilities;
using Game.Utilities;
using UnityEngine;

namespace Game.UI.MapMenu
{
    /// <summary>
    /// Controls the song animation and visual menu stuff
    /// </summary>
    public class SongPlayerMenu : MonoBehaviour
    {
        /// <summary>
        /// When this expression evaluates to nonzero, only that song index can be chosen, and every
        /// other index is ignored.
        /// </summary>
        [EventCondition]
        [SerializeField]
        protected string skipCondition = "V[97]";
        /// <summary>
        /// Each button must carry an IPlayableAnimator, because TransformIcon plays its "Transform"
        /// clip.
        /// </summary>
        [HavingComponents(typeof(MimeDex.EventSystem.IPlayableAnimator))]
        [SerializeField]
        public SongMenuButton[] Buttons;

        [SerializeField]
        protected AudioInfo selectSound;
        /// <summary>
        /// Created once in Awake, then attached and detached in OnEnable and OnDisable.
        /// </summary>
        GameEventBus.Subscription subscription;


        /// <summary>
        /// Song indices are 1-based here. Index 3 makes Buttons[2] Active and all the other buttons
        /// Inactive. Choosing the index that is already selected works as a toggle and clears the
        /// selection.
        /// </summary>
        public void PlaySong(int index)
        {
            int skipSong = ConditionParser.Parse(skipCondition).Evaluate();
            if (skipSong != 0 && skipSong != index) return;
            if (ConditionParser.Parse("V[2]").Evaluate() == index)
            {
                Reset();
                PerformUpdate();
                return;
            }
            GameStateUtils.ClearSelectionAndCursor();

            // The assignment expression is evaluated for its side effect, which stores the new
            // index in V[2].
            ConditionParser.Parse("V[2]=" + index).Evaluate();

            for (int i = 0; i < Buttons.Length; i++)
            {
                var selected = i + 1 == index;
                Buttons[i].Status = selected ? SongMenuStatus.Active : SongMenuStatus.Inactive;

            }
            selectSound.Play();
            // SongPlayerMenuJoypad listens for this event to move the joypad cursor into the song
            // player.
            GameEventBus.DispatchEvent(GameEventBus.EventNames.SongSelected, Params.Put(
                "id", index));
            PerformUpdate();
        }

        private void Update()
        {
            // While the game is idling, right-click deselection is ignored.
            if (GameStateHandler.IsIdling) return;
            UpdateRightClickDeselect();
        }

        private void UpdateRightClickDeselect()
        {
            if (IControl.GetMouseButtonDown(1) && Guard.Can(GameAbilities.UnselectSong))
            {
                ClearSelectedSong();
            }
        }

        public void ClearSelectedSong()
        {
            // Does nothing when no song is selected, so no reset event or state change is sent for
            // nothing.
            if (ConditionParser.Parse("V[2]").Evaluate() > 0)
            {
                Reset();
                PerformUpdate();
            }
        }

        /// <summary>
        /// The dispatch goes out first, so listeners such as the joypad handler react before V[2]
        /// drops to 0 and the graphics return to Base.
        /// </summary>
        private void Reset()
        {
            GameEventBus.DispatchEvent(GameEventBus.EventNames.ResetSongPlayer);
            ConditionParser.Parse("V[2]=0").Evaluate();
            GlobalBehaviour<CursorHelper>.Instance.Reset();
            ResetGraphics();
        }


        private void ResetGraphics()
        {
            for (int i = 0; i < Buttons.Length; i++)
            {
                Buttons[i].Status = SongMenuStatus.Base;
            }
        }

        /// <summary>
        /// The state is always left at NORMAL, and passing through IDLING means a state change is
        /// made even when the state was already NORMAL.
        /// </summary>
        private void PerformUpdate()
        {
            Global<GameStateHandler>.Instance.State = GAMESTATES.IDLING;
            Global<GameStateHandler>.Instance.State = GAMESTATES.NORMAL;
        }

        void Awake()
        {
            subscription = GameEventBus.Subscribe(GameEventBus.EventNames.SongTransformed);

        }

        void OnEnable()
        {
            subscription.On(OnSongTransformed);
            GameStateHandler.StateChanged += GameStateHandler_StateChanged;
        }
        void OnDisable()
        {
            subscription.Off();
            GameStateHandler.StateChanged -= GameStateHandler_StateChanged;
        }

        void OnSongTransformed(Params param)
        {
            var songId = param.Get<int>("SongID");
            StartCoroutine(TransformIcon(songId));
        }

        /// <summary>
        /// SongID is used as a 0-based button index here, unlike PlaySong. After a half-second
        /// delay the button is highlighted, its animation is awaited, the results view is requested
        /// and the buttons return to Base.
        /// </summary>
        IEnumerator TransformIcon(int songID)
        {
            yield return new WaitForSeconds(0.5f);

            for (int i = 0; i < Buttons.Length; i++)
            {
                var selected = i == songID;
                Buttons[i].Status = selected ? SongMenuStatus.Active : SongMenuStatus.Inactive;
            }

            yield return StartCoroutine(Buttons[songID].GetComponent<IPlayableAnimator>().PlayAndWait("Transform"));
            GameEventBus.DispatchEvent(GameEventBus.EventNames.ResultsView);
            ResetGraphics();
        }
        /// <summary>
        /// When no song is stored, any state change returns the buttons to Base, whatever the old
        /// and new states are.
        /// </summary>
        private void GameStateHandler_StateChanged(GAMESTATES value, GAMESTATES oldValue)
        {
            if (ConditionParser.Parse("V[2]").Evaluate() == 0)
            {
                ResetGraphics();
            }
        }
    }
}
