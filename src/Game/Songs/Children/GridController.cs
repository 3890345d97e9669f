/*
 * Runs one grid puzzle as a single coroutine. Execute initializes the GridService with the given
 * grid and builds the cells, obstacles, teleports, buttons and start markers. It then plays the
 * open, optional tutorial and ready sequences, sets Started, and waits while input drives the path
 * through the service. Afterwards it writes the result to a condition variable, plays the close
 * sequence and frees the service.
 */
namespace Game.Songs.Children {

  using System.Collections;
  using System.Collections.Generic;

  using UnityEngine;

  using UniRx;

  using UI.Utils;

  using Songs;
  using Gameplay;

  using UI;

  using Utilities;
  using Utilities.StateX;

  using Extensions;
  using MimeDex.Extensions;
  using MimeDex.EventSystem;

  public class GridController: MonoBehaviour, IAddressableCallable {

    /// <summary>
    /// Name of the condition variable that receives the result: the expression "name=0" is
    /// evaluated at the start, and "name=1" after completion or skip.
    /// </summary>
    [SerializeField] protected string OutputVariableName = "V[24]";
    [SerializeField] protected Vector3 StartOffset = new Vector3(0f, 100f);

    #region needed references

    [HeaderAttribute("References")]
    [SerializeField] protected Transform BackgroundParent;
    [SerializeField] protected Transform Parent;
    [SerializeField] internal Camera Camera;
    [SerializeField] protected ImageLineRenderer Path;
    [SerializeField] protected GoalSpawnHandler GoalSpawner;
    /// <summary>
    /// Must carry an IPlayableAnimator; RunTutorial plays each active step's payload on it and
    /// "Stop" when done.
    /// </summary>
    [SerializeField, HavingComponents(typeof(IPlayableAnimator))] protected GameObject tutorialAnimator;

    #endregion
    #region prefabs

    [HeaderAttribute("Prefabs")]
    [SerializeField] protected GameObject CellPrefab;
    [SerializeField] protected GameObject StartPrefab;
    [SerializeField] protected GameObject ObstaclePrefab;
    [SerializeField] protected GameObject TeleportPrefab;

    #endregion
    #region buttons

    [HeaderAttribute("Buttons")]
    [SerializeField] protected GameObject CrossButtonPrefab;
    
    #endregion
    #region events

    [HeaderAttribute("Events")]
    [SerializeField] protected UnityEventSequence OnOpen;
    [SerializeField] protected UnityEventSequence OnReady;
    [SerializeField] protected UnityEventSequence OnClose;
    [SerializeField] protected UnityEventSequence OnComplete;
    
    #endregion

    private readonly GridService service = StateManager.Put<GridService>();
    private YarnGrid grid => service.Grid;

    private float gridSize;
    internal readonly List<RectTransform> cells = new List<RectTransform>();
    /// <summary>
    /// Buttons and teleports are keyed by x + y * Width; on a grid 5 wide, cell (2, 3) gets key 17.
    /// The PathFacade holds this same Buttons dictionary, so entries SetupGrid adds after the
    /// facade is built are still seen.
    /// </summary>
    private readonly Dictionary<int, RectTransform> Buttons = new Dictionary<int, RectTransform>();
    private readonly Dictionary<int, RectTransform> Teleports = new Dictionary<int, RectTransform>();
    internal readonly List<RectTransform> Starts = new List<RectTransform>();

    internal PathFacade pathFacade;

    public IEnumerator Execute(IDictionary<string, Object> parameters = null) {
      service.Init(parameters["grid"] as YarnGrid);
      service.OnFailure.Subscribe(OnFailure).AddTo(this);

      // Reset first, so a failed or exited puzzle leaves the variable at 0.
      ConditionParser.Parse("{0}={1}".FormatWith(OutputVariableName, 0), false).Evaluate();
      gridSize = CellPrefab.GetComponent<RectTransform>().sizeDelta.x;
      // The facade must exist before SetupGrid, because SetupStartingPoints adds the first step
      // and the facade draws that step's OnAdd event.
      pathFacade = new PathFacade(grid, Path, Buttons, gridSize);

      SetupGrid();

      yield return StartCoroutine(OnOpen.Invoke());

      service.Status = Statuses.Tutorial;
      GlobalBehaviour<CursorHelper>.Instance.Show();
      GlobalBehaviour<CursorHelper>.Instance.Reset();

      if(parameters.ContainsKey("tutorial") && (parameters["tutorial"] is TutorialAsset) && !EndingSaveUtils.IsNewGamePlus) {
        yield return StartCoroutine(RunTutorial((parameters["tutorial"] as TutorialAsset)));
      }

      yield return StartCoroutine(OnReady.Invoke());
      service.Status = Statuses.Started;
      
      Global<BDDRunner>.Instance.IsInteractible = true;
      // Started ends when Skip, Exit or the service sets another status, such as Completed on
      // reaching the ending.
      yield return new WaitUntil(() => service.Status != Statuses.Started);
      Global<BDDRunner>.Instance.IsInteractible = false;

      //just to be sure anim finished
      yield return 0;

      // LateUpdate stops refreshing once the status leaves Started, so the final path's button
      // count is applied here.
      UpdateButtons();
      GlobalBehaviour<CursorHelper>.Instance.Hide();
      // Completed plays OnComplete and then writes 1; Skip writes 1 without it; Failed leaves the
      // 0 written earlier.
      if(service.Status == Statuses.Completed) {
        yield return StartCoroutine(OnComplete.Invoke());
        ConditionParser.Parse("{0}={1}".FormatWith(OutputVariableName, 1), false).Evaluate();
      } else if(service.Status == Statuses.Skip) {
        ConditionParser.Parse("{0}={1}".FormatWith(OutputVariableName, 1), false).Evaluate();
      }
      yield return StartCoroutine(OnClose.Invoke());
      StateManager.Free<GridService>();
    }

    public IEnumerator AnimateGoal(string animation) {
      yield return 0;
    }

    public void Skip() {
      service.Status = Statuses.Skip;
    }

    public void Exit() {
      service.Status = Statuses.Failed;
    }

    private IEnumerator RunTutorial(TutorialAsset tutorial) {
      var animator = tutorialAnimator.GetComponent<IPlayableAnimator>();
      foreach(var step in tutorial.Steps) {
        if(step.IsActive) {
          animator.Play(step.Payload);
          yield return StartCoroutine(step.Run());
        }
      }
      animator.Play("Stop");
    }

    private void SetupGrid() {
      // The goal is placed from the grid's middle column and row using integer division: Width 5,
      // Height 4 and gridSize 100 give (200, 100).
      GoalSpawner.Spawn(grid, Parent, new Vector2(gridSize * (grid.Width / 2), (grid.Height - (grid.Height / 2) - 1) * gridSize));
      //setup cells
      for(var x = 0; x < grid.Width; x++) {
        for(var y = 0; y < grid.Height; y++) {
          // Rows are flipped so that y = 0 is drawn at the top: with Height 4 and gridSize 100, y
          // = 0 sits at 300 and y = 3 at 0.
          var position = new Vector2(gridSize * x, (grid.Height - y - 1) * gridSize);
          var cell = GridSpawner.Spawn(CellPrefab, grid, BackgroundParent, position);
          cells.Add(cell);
          cell.anchoredPosition = position;

          var thing = grid[x, y];
          if(thing is YarnObstacle) {
            var obstacle = Instantiate(ObstaclePrefab, Parent);
            obstacle.GetComponent<RectTransform>().anchoredPosition = position;
          } else if(thing is YarnTeleport) {
            var teleport = Instantiate(TeleportPrefab, Parent).GetComponent<RectTransform>();
            teleport.anchoredPosition = position;
            teleport.SendMessage("OnSetup", new GridStep(x, y, MovementDirection.None));

            Teleports[x + (y * grid.Width)] = teleport;
          } else if(thing is YarnButtonPosition) {
            var button = GridSpawner.Spawn(CrossButtonPrefab, grid, Parent, position);
            button.SendMessage("SetupButton", thing as YarnButtonPosition);
            Buttons.Add(x + (y * grid.Width), button);
          }
        }
      }

      SetupStartingPoints();
    }

    private void SetupStartingPoints() {
      // The first starting point becomes the current start and the first step, so StartingPoints
      // must not be empty.
      service.CurrentStart.Value = new GridStep(grid.StartingPoints[0].x, grid.StartingPoints[0].y, MovementDirection.None);
      service.Add(service.CurrentStart.Value);
      //setup starts
      foreach(var currentStart in grid.StartingPoints) {
        // Markers are centred in their cell, and y is clamped to half a cell beyond the grid: with
        // Height 4 and gridSize 100, a start at y = -2 gives 550 and is clamped to 450.
        var position = new Vector2(gridSize * currentStart.x + gridSize / 2, (grid.Height - currentStart.y - 1) * gridSize + gridSize / 2);
        position.y = Mathf.Clamp(position.y, -gridSize / 2, grid.Height * gridSize + gridSize / 2);
        var start = Instantiate(StartPrefab, Parent).GetComponent<RectTransform>();
        start.SendMessage("OnSetup", new GridStep(currentStart.x, currentStart.y, MovementDirection.None));
        start.anchoredPosition = position;
        Starts.Add(start);
      }
    }

    private void OnFailure(GridStep step) {
      if(step.Direction == MovementDirection.None) {
        pathFacade.WrongPathUnset();
      } else {
        pathFacade.WrongPathSet(step);
      }
    }

    private void LateUpdate() {
      if(service.Status != Statuses.Started) {
        return;
      }

      UpdateButtons();
    }

    private void UpdateButtons() {
      GoalSpawner.UpdateActiveButtons(grid.GetCompletedButtonsCount(service.StepList));
    }
  }
}
