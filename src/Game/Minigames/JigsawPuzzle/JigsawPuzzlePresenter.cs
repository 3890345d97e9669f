/*
 * Runs one jigsaw session as a coroutine on top of the JigsawPuzzleService it gets from
 * StateManager, which the piece controllers also get. Execute hands the pieces to the service,
 * subscribes to drag changes so that each released group is merged and then checked for victory,
 * and steps through the open animation, tutorial, gameplay, optional victory sequence and close
 * animation. The service's State value drives every phase, and Exit and Skip end the current phase
 * just by setting it. The cursor speed is lowered for the session and restored after the close
 * animation.
 */
using MimeDex.EventSystem;
using MimeDex.Extensions;
using Game.UI;
using Game.Utilities;
using Game.Utilities.StateX;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UniRx;

namespace Game.Minigames.JigsawPuzzle
{
    public class JigsawPuzzlePresenter : MonoBehaviour, IAddressableCallable
    {
        /// <summary>
        /// Compared for equality with the service's group count, so 1 means every piece has been
        /// merged into a single group.
        /// </summary>
        [SerializeField]
        // Amount of groups for the puzzle to be solved
        protected int groupsCountForVictory = 1;

        [SerializeField]
        protected TutorialAsset tutorial;

        [SerializeField]
        protected Camera mainCamera;

        [SerializeField]
        [HavingComponents(typeof(IPlayableAnimator))]
        protected GameObject animatorWrapper;

        [SerializeField]
        protected LayerMask piecesLayerMask;

        [SerializeField]
        protected PuzzlePieceController[] pieces;

        /// <summary>
        /// Condition expression read through ConditionParser: a non-zero result skips the tutorial,
        /// and the same name is assigned 1 after a tutorial that was not exited.
        /// </summary>
        [SerializeField]
        // Variable that controls whether the puzzle tutorial was shown
        protected string variableForTutorial = "S[736]";

        [SerializeField]
        protected UnityEvent onVictory;

        [SerializeField]
        protected UnityEvent onExit;

        private readonly JigsawPuzzleService service = StateManager.Put<JigsawPuzzleService>();

        private IPlayableAnimator AnimatorWrapper;

        /// <summary>
        /// Depends on service.Camera, which only exists after Init, so Update reads it only once
        /// the state has left None.
        /// </summary>
        public Vector2 cursorPosition => IControl.GetCursorWorldPoint(service.Camera);

        private void Awake()
        {
            AnimatorWrapper = animatorWrapper.GetComponent<IPlayableAnimator>();
        }

        public IEnumerator Execute(IDictionary<string, Object> parameters = null)
        {
            // Saved so the original speed can be put back after the close animation.
            var currentCursorSpeed = IControl.Actions.CursorController.CursorSpeed;
            IControl.Actions.CursorController.CursorSpeed = 0.7f;

            service.Init(mainCamera, pieces.Select(e => e.Piece));

            // Pairwise yields (previous, current) pairs, so a pair whose current value is null
            // marks a release, and Previous is the group that was just dropped.
            service.DraggingBucket
                .Pairwise()
                .Where(e => e.Current == null)
                .Subscribe(OnDragEnded)
                .AddTo(this);

            service.DraggingBucket
                .Subscribe(OnDragChange)
                .AddTo(this);

            // Skip counts as a win for listeners of onVictory, but it does not play the victory
            // animation below.
            service.State
                .Where(e => e == JigsawPuzzleStates.Victory || e == JigsawPuzzleStates.Skip)
                .Subscribe(e => onVictory.Invoke())
                .AddTo(this);

            // Piece controllers wait for Ready to set up their draggable state, so this must come
            // after Init.
            service.State.Value = JigsawPuzzleStates.Ready;

            yield return StartCoroutine(AnimatorWrapper.PlayAndWait("Open"));

            yield return StartCoroutine(RunTutorial());
            yield return StartCoroutine(RunGameplay());

            yield return new WaitForSeconds(1f);

            // Only a real win plays the victory animation and tutorial; Skip and Exit go straight
            // to the close animation.
            if (service.State.Value == JigsawPuzzleStates.Victory)
            {
                yield return StartCoroutine(AnimatorWrapper.PlayAndWait("Victory"));
                yield return this.RunTutorial(tutorial);

                yield return new WaitForSeconds(1f);
            }

            yield return StartCoroutine(AnimatorWrapper.PlayAndWait("Close"));
            IControl.Actions.CursorController.CursorSpeed = currentCursorSpeed;

            // onExit is invoked only after the close animation has finished and the cursor speed
            // has been restored.
            if (service.State.Value == JigsawPuzzleStates.Exit)
            {
                onExit.Invoke();
            }
        }
        
        IEnumerator RunGameplay()
        {
            // An Exit or Skip that happened during the tutorial bypasses gameplay completely.
            if (service.State.Value == JigsawPuzzleStates.Exit || service.State.Value == JigsawPuzzleStates.Skip) yield break;

            Global<BDDRunner>.Instance.IsInteractible = true;
            service.State.Value = JigsawPuzzleStates.Gameplay;
            JigsawCursor.ShowCursor();

            // Polls once per frame until CheckVictory, Exit or Skip moves the state away from
            // Gameplay.
            while (service.State.Value == JigsawPuzzleStates.Gameplay)
            {
                yield return null;
            }
            JigsawCursor.HideCursor();
            Global<BDDRunner>.Instance.IsInteractible = false;
        }

        IEnumerator RunTutorial()
        {
            // A non-zero value means the tutorial was already shown.
            if (ConditionParser.Parse(variableForTutorial, false).Evaluate() != 0) yield break;

            service.State.Value = JigsawPuzzleStates.Tutorial;

            // Leaves only when something sets TutorialState to Complete; changing State alone does
            // not end this loop.
            while (service.TutorialState.Value != TutorialStates.Complete)
            {
                yield return null;
            }

            if (service.State.Value != JigsawPuzzleStates.Exit) ConditionParser.Parse($"{variableForTutorial}=1", false).Evaluate();
        }

        private void Update()
        {
            if (service.State.Value != JigsawPuzzleStates.None)
            {
                // Hover is true whenever any collider in the pieces layer lies under the cursor,
                // not only a draggable one.
                JigsawCursor.SetHover(Physics2D.OverlapPoint(cursorPosition, piecesLayerMask.value) != null);
            }
        }

        public void Exit()
        {
            service.State.Value = JigsawPuzzleStates.Exit;
        }
        
        public void Skip()
        {
            service.State.Value = JigsawPuzzleStates.Skip;
        }

        private void OnDestroy()
        {
            // Releases the service so the next session starts with a fresh one.
            StateManager.Free<JigsawPuzzleService>();
        }

        private void OnDragChange(PiecesBucket value)
        {
            JigsawCursor.SetDragging(value != null);
        }

        /// <summary>
        /// HandleMerge finds the group through any one of its pieces, so the first piece is enough
        /// to identify it.
        /// </summary>
        private void OnDragEnded(Pair<PiecesBucket> value)
        {
            service.HandleMerge(value.Previous.First());
            // The victory check runs 0.01 seconds later instead of in the same call.
            this.Invoke(() => service.CheckVictory(groupsCountForVictory), 0.01f);
        }
    }
}
