/*
 * Runs one session of the eye minigame as a coroutine. It prepares EyesService with the grid asset
 * from the parameters, spawns the view, and plays the setup animation and an optional tutorial. It
 * then loops on the service's Status: each pass sets Playing and waits for something to change it.
 * Failure plays its animation and restarts; Success and Exit play theirs and end; Skip, which
 * Skip() sets, ends with the exit animation. The service is freed once the session ends by any of
 * these routes.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MimeDex.EventSystem;
using MimeDex.Extensions;
using Game.Gameplay;
using Game.UI;
using Game.Utilities;
using Game.Utilities.StateX;
using I2.Loc;
using UnityEngine;
using UnityEngine.Events;

namespace Game.Songs.Forest.Minigame
{
    public class EyesMinigameController : MonoBehaviour, Game.Utilities.IAddressableCallable
    {
        [Header("References")]
        [SerializeField]
        protected Transform BackgroundParent;
        [SerializeField]
        protected Transform ForegroundParent;
        [HavingComponents(typeof(IPlayableAnimator))]
        [SerializeField]
        protected GameObject mainAnimator;
        [HavingComponents(typeof(IPlayableAnimator))]
        [SerializeField]
        protected GameObject tutorialAnimator;

        [Header("Prefabs")]
        [SerializeField]
        protected GameObject EyePrefab;
        [SerializeField]
        protected GameObject WallPrefab;
        [SerializeField]
        protected GameObject GridPrefab;

        [Header("Events")]
        [SerializeField]
        protected UnityEvent onStart;
        [SerializeField]
        protected UnityEvent onVictory;        

        private readonly EyesService service = StateManager.Put<EyesService>();

        public IEnumerator Execute(IDictionary<string, Object> parameters = null)
        {
            // Requires a "grid" entry holding an EyesGrid. RenderView reads service.Grid, so
            // service.Setup must run before it.
            var grid = parameters["grid"] as EyesGrid;

            service.Setup(grid);
            onStart.Invoke();
            var animator = mainAnimator.GetComponent<IPlayableAnimator>();

            RenderView();

            yield return StartCoroutine(animator.PlayAndWait("Setup"));
            GlobalBehaviour<CursorHelper>.Instance.Reset();
            // The tutorial runs only when a TutorialAsset is passed under "tutorial" and
            // EndingSaveUtils.IsNewGamePlus is false.
            if(parameters.ContainsKey("tutorial") && parameters["tutorial"] is TutorialAsset && !EndingSaveUtils.IsNewGamePlus)
                yield return StartCoroutine(RunTutorial(parameters["tutorial"] as TutorialAsset));
            // Play begins: the tutorial's animator clears what its steps toggled.
            GameEventBus.DispatchEvent(GameEventBus.EventNames.MicrogameStart);

            // Not awaited, so the UI fade-in overlaps the first pass of the loop.
            StartCoroutine(animator.PlayAndWait("Ready"));
             // Start game loop

            do
            {
                GlobalBehaviour<CursorHelper>.Instance.Reset();
                Global<BDDRunner>.Instance.IsInteractible = true;
                service.Status.Value = Statuses.Playing;
                // Control waits here until the service, Skip() or Exit() moves Status away from
                // Playing. Input is then turned off, so nothing can be toggled during the result
                // animation.
                yield return new WaitWhile(() => service.Status.Value == Statuses.Playing);
                GlobalBehaviour<CursorHelper>.Instance.Hide();
                Global<BDDRunner>.Instance.IsInteractible = false;

                if (service.Status.Value == Statuses.Failure)
                {
                    yield return StartCoroutine(animator.PlayAndWait("Failure"));
                    // The checks below still run after Restart, so they see whatever Status
                    // Restart leaves.
                    service.Restart();
                }

                if (service.Status.Value == Statuses.Success)
                {
                    onVictory.Invoke();
                    yield return StartCoroutine(animator.PlayAndWait("Success"));
                    break;
                }

                if (service.Status.Value == Statuses.Exit)
                {
                    yield return StartCoroutine(animator.PlayAndWait("Exit"));
                    break;
                }
            }
            while (service.Status.Value != Statuses.Skip);

            // A skipped game still fires onVictory but plays the exit animation rather than the
            // success one.
            if (service.Status.Value == Statuses.Skip)
            {
                onVictory.Invoke();
                yield return StartCoroutine(animator.PlayAndWait("Exit"));
            }

            // Free service
            StateManager.Free<EyesService>();
        }

        /// <summary>
        /// Plays each active step's Payload on the tutorial animator and waits for the step to
        /// finish; inactive steps are passed over. "Stop" is sent once all steps are done.
        /// </summary>
        private IEnumerator RunTutorial(TutorialAsset tutorial)
        {
            service.Status.Value = Statuses.Tutorial;
            var animator = tutorialAnimator.GetComponent<IPlayableAnimator>();

            foreach (var step in tutorial.Steps)
            {
                if(step.IsActive)
                {
                    animator.Play(step.Payload);
                    yield return StartCoroutine(step.Run());
                }
            }

            animator.Play("Stop");
        }

        public void Skip() { service.Status.Value = Statuses.Skip; }
        public void Exit() { service.Status.Value = Statuses.Exit; }

        private void RenderView()
        {
            // Spawn background
            Dictionary<Vector2Int, Transform> spawnedBackgrounds = new Dictionary<Vector2Int, Transform>();
            // One background cell is spawned per EyeLight, row by row with x varying fastest, so
            // the cells are added in row-major order.
            for (int y = 0; y < service.Grid.Height; y++)
            {
                for (int x = 0; x < service.Grid.Width; x++)
                {
                    var light = service.Grid.GetLightAt(x, y);
                    var obj = Instantiate(GridPrefab, BackgroundParent);
                    obj.SendMessage("Setup", light);
                    spawnedBackgrounds.Add(new Vector2Int(x, y), obj.transform);
                }
            }
            // Align must run before items are placed, because each eye or wall copies its
            // background cell's world position. SendMessage also reaches private methods named
            // Align on that object.
            BackgroundParent.SendMessage("Align");

            // Spawn items
            for (int y = 0; y < service.Grid.Height; y++)
            {
                for (int x = 0; x < service.Grid.Width; x++)
                {
                    var e = service.Grid[x, y];
                    var backgroundCell = spawnedBackgrounds[new Vector2Int(x, y)];

                    // Cells with no item get no foreground object.
                    if (e is GridEye)
                    {
                        var obj = Instantiate(EyePrefab, ForegroundParent);
                        obj.transform.position = backgroundCell.transform.position;
                        obj.SendMessage("Setup", e as GridEye);
                    }
                    else if (e is GridWall)
                    {
                        var obj = Instantiate(WallPrefab, ForegroundParent);
                        obj.transform.position = backgroundCell.transform.position;
                        obj.SendMessage("Setup", e as GridWall);
                    }
                }
            }
        }
    }
}
