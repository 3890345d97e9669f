namespace Game.Songs.Children {
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using UniRx;
  using UI;
  using Utilities.StateX;

#if false // a second copy of Statuses (ChildGameSong.cs holds the one built)
  /// <summary>
  /// Preparing is the state after Dispose; Completed, Failed and Skip end the puzzle loop in
  /// GridController.
  /// </summary>
  public enum Statuses {
    Preparing,
    Tutorial,
    Started,
    Completed,
    Failed,
    Skip
  }
#endif

  public class GridService: BaseService {
    public Statuses Status;

    #region steps

    /// <summary>
    /// All steps the player has taken since the start of a follow attempt.
    /// </summary>
    public List<GridStep> StepList { get; } = new List<GridStep>(16);

    /// <summary>
    /// A pretty simple list of teleports the player has entered / exited.
    /// It does not include starts. Thus, if it's not the only thing pushed after
    /// a start, the head of the teleport will be the player's current step.
    /// This is not true for any other kind of cell.
    /// </summary>
    public List<GridStep> Teleports { get; } = new List<GridStep>(3);

    #region properties
    /// <summary>
    /// The current step the player is on.
    /// </summary>
    public GridStep Head {
      get {
        if(StepList.Count <= 0) {
          return GridStep.NONE;
        }
        return StepList[StepList.Count - 1];
      }
    }

    /// <summary>
    /// The step before the player's current step.
    /// Useful to validate next moves and prevent trivial undos.
    /// </summary>
    public GridStep Neck {
      get {
        if(StepList.Count <= 1) {
          return GridStep.NONE;
        }
        return StepList[StepList.Count - 2];
      }
    }

    /// <summary>
    /// The last step in the step list.
    /// </summary>
    public GridStep Tail {
      get {
        if(StepList.Count <= 0) {
          return GridStep.NONE;
        }
        return StepList[StepList.Count - 1];
      }
    }

    /// <summary>
    /// The number of steps the players have done since the last start,
    /// including said start point.
    /// </summary>
    public int Count => StepList.Count;

    /// <summary>
    /// The grid the puzzle is played on.
    /// </summary>
    public YarnGrid Grid { get; private set; }

    /// <summary>
    /// The last teleport step, which isn't a start.
    /// </summary>
    public GridStep LastTeleport {
      get {
        if(Teleports.Count <= 0) {
          return GridStep.NONE;
        }
        return Teleports.Last();
      }
    }
    #endregion
    #endregion

    /// <summary>
    /// Sets the grid the puzzle is played on.
    /// </summary>
    /// <param name="grid">The grid to use.</param>
    public void Init(YarnGrid grid) {
      Grid = grid;
    }

    #region change callbacks
    /// <summary>
    /// An event emitted when something gets added to the wool.
    /// </summary>
    public ReactiveCommand<GridStep> OnAdd { get; } = new ReactiveCommand<GridStep>();

    /// <summary>
    /// An event emitted when something gets popped from the wool.
    /// </summary>
    public ReactiveCommand<GridStep> OnPop { get; } = new ReactiveCommand<GridStep>();

    /// <summary>
    /// An event that's triggered when something wrong was attempted.
    /// </summary>
    public ReactiveCommand<GridStep> OnFailure { get; } = new ReactiveCommand<GridStep>();

    /// <summary>
    /// an event that's triggered when the wool is reset.
    /// </summary>
    public ReactiveCommand OnClear { get; } = new ReactiveCommand();

    public ReactiveProperty<GridStep> CurrentStart = new ReactiveProperty<GridStep>();

    /// <summary>
    /// An event that's triggered when we should display a possible loop.
    /// </summary>
    public ReactiveCommand<GridStep> OnActivateTeleport { get; } = new ReactiveCommand<GridStep>();
    /// <summary>
    /// An event that's triggered when we should clear a possible loop.
    /// </summary>
    public ReactiveCommand<GridStep> OnCancelTeleport { get; } = new ReactiveCommand<GridStep>();
    #endregion

    /// <summary>
    /// Cleans up the service.
    /// </summary>
    public override void Dispose() {
      base.Dispose();

      OnAdd.Dispose();
      OnActivateTeleport.Dispose();
      OnCancelTeleport.Dispose();
      OnPop.Dispose();
      OnFailure.Dispose();
      OnClear.Dispose();
      CurrentStart.Dispose();

      Status = Statuses.Preparing;
      StepList.Clear();
      Teleports.Clear();
      Grid = null;
    }

    #region add / pop logic
    /// <summary>
    /// Pushes a step in the head of the step list.
    /// </summary>
    /// <param name="step">The step to add.</param>
    public void Add(GridStep step) {
      StepList.Add(step);
      OnAdd.Execute(step);
    }

    /// <summary>
    /// Adds the step to the step list and stores it as a teleport.
    /// </summary>
    /// <param name="step">The teleport step to store.</param>
    public void Teleport(GridStep step) {
      StepList.Add(step);
      Teleports.Add(step);
      OnActivateTeleport.Execute(step);
    }

    /// <summary>
    /// Pops the current step from the stack.
    /// </summary>
    public void Pop() {
      var top = Tail;
      StepList.RemoveAt(StepList.Count - 1);
      // Steps compare by position only, so any popped step on the same cell as the latest teleport
      // also cancels it.
      if(Teleports.Count > 0 && Teleports[Teleports.Count - 1] == top) {
        var latestTeleport = Teleports[Teleports.Count - 1];
        Teleports.RemoveAt(Teleports.Count - 1);
        OnCancelTeleport.Execute(latestTeleport);
      }
      OnPop.Execute(top);
    }
    #endregion
    #region API
    /// <summary>
    /// If the step is on a teleport, jumps to the other end of that teleport.
    /// </summary>
    /// <param name="newStep">The step to check.</param>
    public void HandleTeleport(GridStep newStep, bool clearLastTeleport = false) {
      var teleport = Grid[newStep.x, newStep.y] as YarnTeleport;
      if(teleport == null) {
        return;
      }

      // Entering the teleport just used does not jump back; with clearLastTeleport the path is cut
      // back to it instead.
      if(IsLastTeleport(teleport)) {
        if(clearLastTeleport) {
          ClearToLastTeleport();
        }
        return;
      }

      // Entering either end jumps to the other end, so a teleport works in both directions.
      if(teleport.DestinationX == newStep.x && teleport.DestinationY == newStep.y) {
        Teleport(new GridStep(teleport.SourceX, teleport.SourceY));
      } else {
        Teleport(new GridStep(teleport.DestinationX, teleport.DestinationY));
      }
    }

    public void ClearLastTeleportIfIsCurrentStep(GridStep newStep) {
      var teleport = Grid[newStep.x, newStep.y] as YarnTeleport;
      if(teleport == null) {
        return;
      }

      if(newStep != Head) {
        return;
      }

      if(!IsLastTeleport(teleport)) {
        return;
      }

      ClearToLastTeleport();
    }

    public bool IsLastTeleport(YarnTeleport teleport) {
      if(Teleports.Count == 0) {
        return false;
      }
      var latestTeleport = Teleports[Teleports.Count - 1];
      if(teleport.SourceX == latestTeleport.x && teleport.SourceY == latestTeleport.y) {
        return true;
      }
      if(teleport.DestinationX == latestTeleport.x && teleport.DestinationY == latestTeleport.y) {
        return true;
      }
      return false;
    }

    /// <summary>
    /// Clear the step stack up to the latest teleport.
    /// </summary>
    public GridStep ClearToLastTeleport() {
      // With no teleports the whole path is reset to its start step.
      var count = Teleports.Count;
      if(count == 0) {
        Clear();
        return GridStep.NONE;
      }
      var returned = Teleports[count - 1];
      // Pops until the latest teleport leaves the list, then once more to remove the step that led
      // onto it.
      while(Teleports.Count == count) {
        Pop();
      }
      Pop();
      OnCancelTeleport.Execute(returned);
      return returned;
    }

    /// <summary>
    /// Updates the current start point.
    /// </summary>
    /// <param name="index">The index of the start position</param>
    public void SelectCurrentStart(int index) {
      var currentStart = Grid.StartingPoints[index];
      CurrentStart.Value = new GridStep(currentStart.x, currentStart.y, MovementDirection.None);
      ResetToStart();
    }

    private void ResetToStart() {
      var start = CurrentStart.Value;
      // Replaces the single remaining step with the new start, so callers clear the list first to
      // leave only one step there.
      Pop();
      Add(new GridStep(start.x, start.y, MovementDirection.None));
    }

    public void ComputePotentialStepWithTeleports(GridStep newStep, GridStep head, GridStep last, bool clearLastTeleport = false) {
      // Reselecting the current head when it is also the latest teleport only handles the teleport
      // and never adds a step.
      if(head == newStep && newStep == LastTeleport) {
        HandleTeleport(newStep, clearLastTeleport);
        return;
      } else {
        ComputePotentialStep(newStep, head, last);
        // If the head moved, the new head may be a teleport entrance, so the jump is applied after
        // the move.
        if(head != Head) {
          HandleTeleport(Head, clearLastTeleport);
        }
      }
    }

    public bool ComputePotentialStep(GridStep newStep, GridStep head, GridStep last) {
      var directions = DecomposeIntoSingleSteps(newStep, head);
      if(directions.Count == 0) {
        return false;
      }

      for(var i = 0; i < directions.Count; i++) {
        if(!ComputePotentialSingleStep(directions[i], i == 0 ? head : directions[i - 1], head, last)) {
          return false;
        }
      }
      return true;
    }

    /// <summary>
    /// Breaks a straight move into unit steps; from (0, 0) to (0, 3) it yields (0, 1), (0, 2), (0,
    /// 3). A diagonal target yields no steps, so nothing moves.
    /// </summary>
    private List<GridStep> DecomposeIntoSingleSteps(GridStep newStep, GridStep head) {
      var distance = newStep - head;
      if(distance.ManhattanDistance <= 1) {
        newStep.Direction = head.GetDirection(newStep);
        var returned = new List<GridStep>();
        returned.Add(newStep);
        return returned;
      } else {
        var candidate = newStep;
        var steps = new List<GridStep>();
        while(distance.ManhattanDistance > 0) {
          if(distance.x == 0) {
            candidate.y = head.y + Math.Sign(distance.y);
          } else if(distance.y == 0) {
            candidate.x = head.x + Math.Sign(distance.x);
          } else {
            // Diagonal moves cannot be split into one straight line, so they are refused.
            return steps;
          }
          candidate.Direction = head.GetDirection(candidate);
          steps.Add(candidate);
          head = candidate;
          distance = newStep - head;
        }
        return steps;
      }
    }

    private bool ComputePotentialSingleStep(GridStep newStep, GridStep current, GridStep head, GridStep neck) {
      if((newStep - current).ManhattanDistance > 1) {
        return false;
      }

      if(newStep.Direction == MovementDirection.None) {
        OnFailure.Execute(newStep);
        return false;
      }

      // After the first unit step, passing over a destination cell stops the rest of the line.
      if(head != current && Grid.IsDestination(current)) {
        UnityEngine.Debug.Log("Can't pass through teleports or ending");
        return false;
      }

      if(!Grid.CanGo(newStep, current)) {
        OnFailure.Execute(newStep);
        return false;
      }

      // Moving back onto the previous step is treated as an undo rather than a new step.
      if(neck.x == newStep.x && neck.y == newStep.y) {
        Pop();
        return false;
      }
      
      var button = Grid[newStep.x, newStep.y] as YarnButtonPosition;
      // Cells may be visited only once, but button cells can be crossed again.
      if(StepList.FindIndex(e => newStep == e) != -1 && button == null) {
        OnFailure.Execute(newStep);
        return false;
      }

      //Finally, if we finish and have finished the grid, then go for it.
      if(Grid.IsEnding(newStep)) {
        // The ending is only reached from below, moving Up, and only once the grid reports every
        // requirement met.
        if(Grid.IsComplete(StepList) && newStep.Direction == MovementDirection.Up) {
          Status = Statuses.Completed;
          Update();
        } else {
          OnFailure.Execute(newStep);
          return false;
        }
      }

      Add(newStep);
      return true;
    }

    /// <summary>
    /// Clears the current wool.
    /// </summary>
    public void Clear() {
      // Keeps the start step at index 0; the list must not be empty, or RemoveRange throws.
      StepList.RemoveRange(1, StepList.Count - 1);
      Teleports.Clear();
      OnClear.Execute();
    }
    #endregion
  }
}
