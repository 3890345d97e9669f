/*
 * Makes a character object react to the cursor. Each frame it tests for overlap, swaps the cursor
 * icon, and, when the character has an interactive activation, marks it as the current selection
 * and starts its event on a primary-button press. Character queries and event running are
 * forwarded to the XMLInterpreter found among its parents. When the game state is entered, the
 * object is registered or unregistered as a song attraction point one frame later.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MimeDex.EventSystem
{
    using MimeDex.Extensions;
    using Game.Utilities;
    using UniRx;
    using static global::IControl;

    public class CharacterMouseTrigger : MonoBehaviour, TalkPositionInterface, ICharacterIconHandler, CharacterInterface, global::IComponent
    {
        #region Basics

        /// <summary>
        /// This is an offset from the object. Destination adds it to transform.position, so by
        /// default the talk point sits half a unit below the pivot.
        /// </summary>
        [DraggablePoint]
        [SerializeField] protected Vector3 TalkPosition = new Vector3(0, -0.5f, 0);

        [DraggablePoint]
        [SerializeField] protected Vector3 CursorPosition = new Vector3(0, .75f, 0);

        public bool SongAttractionPointDisabled { get; set; } = false;

        public Vector3 VirtualCursorPosition => CursorPosition;

        private Vector3 originalTalkPosition;
        private bool isMouseOver;

        /// <summary>
        /// None means the cursor and selection are already cleared, which lets
        /// ClearMouseInteractionIfRequired skip repeated resets while nothing is hovered.
        /// </summary>
        private ReactionTypes reactionToMouseOver = ReactionTypes.None;

        private void Awake()
        {
            originalTalkPosition = TalkPosition;
            // The handler is subscribed in Awake and removed in OnDestroy, so it stays attached
            // while the object is disabled too.
            GameStateHandler.StateChanged += OnStateChanged;
        }

        public void SetTalkPosition(Vector3 position)
        {
            TalkPosition = position;
        }

        public void ResetTalkPosition()
        {
            TalkPosition = originalTalkPosition;
        }

        public Vector3 Destination => transform.position + TalkPosition;

        void OnDestroy()
        {
            GameStateHandler.StateChanged -= OnStateChanged;
        }

        void OnDisable()
        {
            ClearIfSelected();
            Actions.UnregisterAttractionPoint(transform);
        }

        private void OnStateChanged(GAMESTATES value, GAMESTATES oldValue)
        {
            if (value == GAMESTATES.Game)
            {
                if (SongAttractionPointDisabled || IControl.Mode == Modes.FreePlay)
                {
                    return;
                }

                // The check is deferred to the next frame and dropped if the object is disabled
                // first. Registration needs both a parent interpreter and AcceptsSong.
                Observable
                    .NextFrame()
                    .TakeUntilDisable(this)
                    .Subscribe
                    (
                        _ =>
                        {
                            if (Parent != null && this.AcceptsSong())
                            {
                                Actions.RegisterAttractionPoint(transform, CursorPosition);
                            }
                            else
                            {
                                Actions.UnregisterAttractionPoint(transform);
                            }
                        }
                     );
            }
        }

        #endregion Basics

        #region CharacterInterface support

        public bool CanStart => Parent.CanStart;

        public bool IsOverUI => IControl.Mode == Modes.FreePlay && CursorUtils.IsOverUI;

        public bool HasInteractiveActivation() => Parent.HasInteractiveActivation();

        public bool AcceptsCondition(string condition) => Parent.AcceptsCondition(condition);

        public bool HasFlag(string flag) => Parent.HasFlag(flag);

        public System.Collections.IEnumerator StartEvent()
        {
            // Characters without an interactive activation end the coroutine at once. Otherwise
            // the parent's run is awaited, with a callback that clears the current selection.
            if (!HasInteractiveActivation()) yield break;

            yield return Parent.Run(() =>
            {
                SelectedCharacter.current = null;
            });
        }

        #endregion CharacterInterface support

        #region Icon Support

        private string IconById(int id) => MapEvent.ICONS[id];

        #endregion Icon Support

        #region Mouse interaction

        private void ClearIfSelected()
        {
            if (this == SelectedCharacter.current)
            {
                SelectedCharacter.current = null;
            }
        }

        private void UpdateMouseEvents()
        {
            // Without an available cursor, the hover state is left as it was, neither refreshed
            // nor cleared.
            if (!IsCursorAvailable)
            {
                return;
            }

            isMouseOver = CursorUtils.IsOverlapping(gameObject);
            HandleMouseOverStatus();
        }

        private void ClearMouseInteractionIfRequired()
        {
            if (reactionToMouseOver == ReactionTypes.None)
            {
                return;
            }
            else
            {
                reactionToMouseOver = ReactionTypes.None;
                Extensions.GlobalBehaviour<Game.UI.CursorHelper>.Instance.SetCursor("default");
                ClearIfSelected();
            }
        }

        private void HandleMouseOverStatus()
        {
            if (!isMouseOver)
            {
                ClearMouseInteractionIfRequired();
                return;
            }

            // Even while hovering, the reaction is cleared when the event cannot start, the game
            // is idling, or the free-play cursor is over UI.
            if (!CanStart || GameStateHandler.IsIdling || IsOverUI)
            {
                ClearMouseInteractionIfRequired();
                return;
            }

            // The parent interpreter must be a MapEvent, or this cast throws. The icon ID indexes
            // MapEvent.ICONS directly.
            Extensions.GlobalBehaviour<Game.UI.CursorHelper>.Instance.SetCursor(IconById(((MapEvent)Parent).IconID));

            if (HasInteractiveActivation())
            {
                reactionToMouseOver = ReactionTypes.Interaction;
                SelectedCharacter.current = this;
            }
            else
            {
                reactionToMouseOver = ReactionTypes.Cursor;
            }
        }

        private void CheckMouseClick()
        {
            if (reactionToMouseOver != ReactionTypes.Interaction)
            {
                return;
            }
            // A click starts the event only if an item or song is still unhandled. Being in the
            // Interaction state alone is not enough.
            if (this.HasItemNotHandled() || this.HasSongNotHandled())
            {
                StartCoroutine(StartEvent());
            }
        }

        private void Update()
        {
            UpdateMouseEvents();

            if (IsCursorAvailable && IControl.GetPrimaryButtonDown())
            {
                CheckMouseClick();
            }
        }

        public enum ReactionTypes
        {
            None,
            Cursor,
            Interaction
        }

        /// <summary>
        /// Free play always counts as having a cursor. Otherwise the joypad manager must be showing
        /// its cursor.
        /// </summary>
        private bool IsCursorAvailable => IControl.Mode == Modes.FreePlay || Global<JoypadStateManager>.Instance.IsCursorVisible;

        #endregion Mouse interaction

        #region IComponent Implementation

        public XMLInterpreter Parent
        {
            get
            {
                // The lookup runs on first access and the result is cached. A null result is
                // looked up again on every later access.
                if (_parent == null)
                {
                    _parent = gameObject.GetComponentInParent<XMLInterpreter>();
                }
                return _parent;
            }
        }

        private XMLInterpreter _parent;

        #endregion IComponent Implementation
    }
}
