/*
 * When the puzzle service's State emits Tutorial, this presenter runs a two-step tutorial. It
 * fades in a dark overlay and a title. It then waits for the player to turn the piece upright and
 * to drag it onto its target shape. Finally it fades everything out and sets TutorialState to
 * Complete. Progress goes out through service.TutorialState, which Update also reads to show or
 * hide the guide line. If State goes straight from Tutorial to Exit or Skip, StopTutorial cancels
 * the running coroutines and fades out at once.
 */
using UniRx;
using DG.Tweening;

namespace Game.Minigames.JigsawPuzzle
{
    public class TutorialPresenter : UnityEngine.MonoBehaviour
    {
        [UnityEngine.SerializeField] protected UnityEngine.SpriteRenderer Black;
        [UnityEngine.SerializeField] protected UnityEngine.CanvasGroup Title;

        [UnityEngine.SerializeField] protected TutorialPieceController Piece;
        [UnityEngine.SerializeField] protected UnityEngine.Transform Shape;
        [UnityEngine.SerializeField] protected UnityEngine.Transform Line;
        [UnityEngine.SerializeField] protected UnityEngine.Animator Icon;
        [UnityEngine.SerializeField] protected UnityEngine.ParticleSystem SuccessParticle;

        [UnityEngine.Header("Animations")]
        [UnityEngine.SerializeField] protected AnimationRef[] DraggingAnimations;
        [UnityEngine.SerializeField] protected AnimationRef[] RotateAnimations;
        [UnityEngine.SerializeField] protected AnimationRef[] RotateEndAnimations;

        [UnityEngine.Header("Sounds")]
        [UnityEngine.SerializeField] protected Game.Utilities.AudioInfo PlaceSound;
        [UnityEngine.SerializeField] protected Game.Utilities.AudioInfo SuccessSound;

        private readonly JigsawPuzzleService service = Game.Utilities.StateX.StateManager.Put<JigsawPuzzleService>();
        private UnityEngine.Coroutine routine;

        private void Start()
        {
            // Every emission of Tutorial shows the tutorial objects again, calls Piece.Setup and
            // starts a new StartTutorial coroutine.
            service.State
                .Where(s => s == JigsawPuzzleStates.Tutorial)
                .Subscribe(_e =>
                {
                    Piece.gameObject.SetActive(true);
                    Title.gameObject.SetActive(true);
                    Shape.gameObject.SetActive(true);
                    Icon.gameObject.SetActive(true);
                    Black.gameObject.SetActive(true);
                    Piece.Setup();

                    routine = StartCoroutine(StartTutorial());
                })
                .AddTo(this);

            // Pairwise pairs each state with the one before it. This handler fires only on a
            // direct move from Tutorial to Exit or Skip, so any other transition leaves the
            // coroutine to finish on its own. AddTo(this) ties both subscriptions to this
            // component's lifetime.
            service.State
                .Pairwise()
                .Where(changes => changes.Previous == JigsawPuzzleStates.Tutorial)
                .Where(changes => changes.Current == JigsawPuzzleStates.Exit || changes.Current == JigsawPuzzleStates.Skip)
                .Subscribe(_e =>
                {
                    StopTutorial();
                })
                .AddTo(this);
        }

        private System.Collections.IEnumerator StartTutorial()
        {
            // This stays set while the tutorial runs; StopTutorial sets it back to false.
            MimeDex.Extensions.Global<BDDRunner>.Instance.IsInteractible = true;
            JigsawCursor.HideCursor();
            service.TutorialState.Value = TutorialStates.Idle;

            // The overlay fades to 0.7 alpha over 0.5 s, then the title to full alpha over 0.25 s.
            // Waiting on each tween makes the steps run one after another.
            yield return DG.Tweening.DOTweenModuleSprite.DOFade(Black, 0.7f, 0.5f).WaitForCompletion();
            yield return DG.Tweening.DOTweenModuleUI.DOFade(Title, 1f, 0.25f).WaitForCompletion();

            // Each phase is awaited, so dragging starts only after the rotation check has passed.
            yield return StartCoroutine(RotatePhase());
            yield return StartCoroutine(DragPhase());

            yield return DG.Tweening.DOTweenModuleUI.DOFade(Title, 0f, 0.25f).WaitForCompletion();
            yield return DG.Tweening.DOTweenModuleSprite.DOFade(Black, 0f, 0.5f).WaitForCompletion();

            Piece.gameObject.SetActive(false);
            Shape.gameObject.SetActive(false);
            Black.gameObject.SetActive(false);
            Icon.gameObject.SetActive(false);
            Title.gameObject.SetActive(false);

            service.TutorialState.Value = TutorialStates.Complete;
        }

        private System.Collections.IEnumerator DragPhase()
        {
            foreach (AnimationRef animation in DraggingAnimations)
                animation.Play();

            // Waits one frame after starting the dragging animations before fading the icon in.
            yield return 0;

            FadeAllTo(1f, Icon.gameObject);

            JigsawCursor.ShowCursor();
            service.TutorialState.Value = TutorialStates.Dragging;

            // Loops until the piece is within about 0.55 units of the shape (squared distance
            // under 0.3) and is no longer held. For example, at 0.5 units (0.25 squared) the loop
            // still waits until the player releases the piece.
            while ((Shape.position - Piece.transform.position).sqrMagnitude >= 0.3f || Piece.IsDragging)
                yield return 0;

            // TutorialState is set to Idle before Line is hidden, so Update stops toggling Line
            // and it stays off.
            service.TutorialState.Value = TutorialStates.Idle;

            PlaceSound.Play(null, 1f);
            SuccessSound.Play(null, 1f);

            // Snaps the released piece exactly onto the target shape.
            Piece.transform.position = Shape.position;
            Line.gameObject.SetActive(false);
            SuccessParticle.Play();

            JigsawCursor.HideCursor();
            FadeAllTo(0f, Icon.gameObject);

            yield return new UnityEngine.WaitForSeconds(1f);
            FadeAllTo(0f, Piece.gameObject, Shape.gameObject);
            yield return new UnityEngine.WaitForSeconds(0.5f);
        }

        private System.Collections.IEnumerator RotatePhase()
        {
            service.TutorialState.Value = TutorialStates.Rotating;

            FadeAllTo(1f, Piece.gameObject, Shape.gameObject);
            yield return new UnityEngine.WaitForSeconds(0.25f);

            foreach (AnimationRef animation in RotateAnimations)
                animation.Play();

            yield return 0;

            FadeAllTo(1f, Icon.gameObject);

            JigsawCursor.ShowCursor();

            // DeltaAngle wraps around 360. A rotation of 359.5 gives 0.5 and passes, but only once
            // the piece is released.
            while (System.Math.Abs(UnityEngine.Mathf.DeltaAngle(Piece.Rotation, 0f)) > 1f || Piece.IsDragging)
                yield return 0;

            service.TutorialState.Value = TutorialStates.Idle;

            foreach (AnimationRef animation in RotateEndAnimations)
                animation.Play();

            SuccessParticle.Play();
            SuccessSound.Play(null, 1f);

            FadeAllTo(0f, Icon.gameObject);

            yield return new UnityEngine.WaitForSeconds(1.5f);
        }

        /// <summary>
        /// Starts a 0.5 s alpha tween on every active SpriteRenderer under each given object,
        /// itself included, and returns without waiting for the tweens.
        /// </summary>
        private void FadeAllTo(float value, params UnityEngine.GameObject[] objects)
        {
            foreach (UnityEngine.GameObject element in objects)
                foreach (UnityEngine.SpriteRenderer f in element.GetComponentsInChildren<UnityEngine.SpriteRenderer>())
                    DG.Tweening.DOTweenModuleSprite.DOFade(f, value, 0.5f);
        }

        private void Update()
        {
            // While the drag step is active, the guide line is visible only when the piece is not
            // being held.
            if (service.TutorialState.Value == TutorialStates.Dragging)
                Line.gameObject.SetActive(!Piece.IsDragging);
        }

        private void StopTutorial()
        {
            // The tutorial and its phases were all started on this component, so this stops the
            // outer coroutine and whichever phase is running.
            StopAllCoroutines();

            JigsawCursor.HideCursor();

            DG.Tweening.DOTweenModuleUI.DOFade(Title, 0f, 0.25f);
            FadeAllTo(0f, Piece.gameObject, Shape.gameObject, Black.gameObject, Icon.gameObject);

            // Plays the rotate-end animations and sets Complete, so listeners see the same end
            // state as after a normal finish.
            foreach (AnimationRef animation in RotateEndAnimations)
                animation.Play();

            service.TutorialState.Value = TutorialStates.Complete;

			MimeDex.Extensions.Global<BDDRunner>.Instance.IsInteractible = false;
        }
    }
}
