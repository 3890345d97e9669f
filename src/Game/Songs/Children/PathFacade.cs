/*
 * Mirrors GridService's path events onto the line renderer and button objects. An added step
 * pushes a point and activates any button on that cell, and a pop deactivates it and removes a
 * point. A teleport moves the cursor, and a clear redraws from the start step. The class also
 * draws a stub toward a refused move, which is removed before any other drawing. Subscriptions are
 * released only when the finalizer runs.
 */
namespace Game.Songs.Children {
  using System;
  using System.Collections.Generic;

  using UnityEngine;
  using UnityEngine.UI;

  using UniRx;

  using UI.Utils;

  using Songs;
  using Utilities;
  using Utilities.StateX;

  public class PathFacade {

    /// <summary>
    /// True while a wrong-path stub is on the renderer, so at most one is pushed and WrongPathUnset
    /// pops only a stub.
    /// </summary>
    private bool isLastMovementUnavailable = false;

    #region properties
    private readonly GridService service = StateManager.Put<GridService>();

    private readonly ImageLineRenderer pathRenderer;
    private readonly Dictionary<int, RectTransform> buttons;
    private readonly float gridSize;
    private readonly YarnGrid grid;
    #endregion

    private readonly CompositeDisposable disposables = new CompositeDisposable();

    public PathFacade(YarnGrid grid, ImageLineRenderer pathRenderer, Dictionary<int, RectTransform> buttons, float gridSize) {
      this.grid = grid;
      this.pathRenderer = pathRenderer;
      this.buttons = buttons;
      this.gridSize = gridSize;

      service.OnAdd.Subscribe(Add).AddTo(disposables);
      service.OnActivateTeleport.Subscribe(Teleport).AddTo(disposables);
      service.OnPop.Subscribe(Pop).AddTo(disposables);
      service.OnClear.Subscribe(Clear).AddTo(disposables);
    }

    ~PathFacade() {
      disposables.Dispose();
    }

    public void WrongPathSet(GridStep step) {
      if(isLastMovementUnavailable) {
        return;
      }
      var current = service.Tail;
      // No stub is drawn while the tail stands on a button cell.
      if(grid[current.x, current.y] as YarnButtonPosition != null) {
        return;
      }
      isLastMovementUnavailable = true;

      var offset = Vector3.zero;
      // Each direction shifts the stub's point by half a cell on one axis; None leaves it
      // unshifted.
      switch(step.Direction) {
      case MovementDirection.Left:
        offset = new Vector3(gridSize * 0.5f, 0, 0);
        break;
      case MovementDirection.Right:
        offset = new Vector3(gridSize * -0.5f, 0, 0);
        break;
      case MovementDirection.Up:
        offset = new Vector3(0, gridSize * 0.5f, 0);
        break;
      case MovementDirection.Down:
        offset = new Vector3(0, -gridSize * 0.5f, 0);
        break;
      }
      pathRenderer.IsEnd = true;
      pathRenderer.Push(GridToVector(step) + offset, true);
    }

    /// <summary>
    /// animate is false only when called from Clear.
    /// </summary>
    public void WrongPathUnset(bool animate = true) {
      if(!isLastMovementUnavailable) {
        return;
      }
      pathRenderer.Pop(animate);
      isLastMovementUnavailable = false;
      pathRenderer.IsEnd = false;
    }

    private void Teleport(GridStep step) {
      WrongPathUnset();
      pathRenderer.MoveCursor(GridToVector(step));
    }

    private void Add(GridStep step) {
      WrongPathUnset();
      // Same x + y * Width key as GridController's Buttons dictionary.
      var pos = step.x + step.y * grid.Width;
      pathRenderer.Push(GridToVector(step), true);
      if(buttons.ContainsKey(pos)) {
        buttons[step.x + step.y * grid.Width].SendMessage("OnThreadActivated", step);
      }
    }

    private void Pop(GridStep step) {
      WrongPathUnset();
      var pos = step.x + step.y * grid.Width;
      if(buttons.ContainsKey(pos)) {
        buttons[step.x + step.y * grid.Width].SendMessage("OnThreadDeactivated", step);
      }
      pathRenderer.Pop(true);
    }

    private void Clear(Unit unit) {
      foreach(var entry in buttons) {
        entry.Value.SendMessage("OnThreadClear");
      }
      // The stub is dropped without animation, and the path is redrawn from StepList[0], the start
      // step that GridService.Clear keeps.
      WrongPathUnset(false);
      pathRenderer.Clear();
      pathRenderer.Push(GridToVector(service.StepList[0]), true);
    }

    private Vector3 GridToVector(GridStep step) {
      return grid.GridToVector3(step, gridSize);
    }
  }
}
