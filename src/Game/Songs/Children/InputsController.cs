/*
 * Turns mouse and gamepad input into GridService moves each frame, but only while the puzzle is
 * Started. A click on a start marker picks that start, and dragging over cells extends the path.
 * Releasing the button may cut back to the last teleport, and a right click cancels to it. Pad
 * directions move one cell per press or repeat. After a teleport, forceReclick blocks dragging
 * until the mouse button is released.
 */
namespace Game.Songs.Children {
  using System;

  using UnityEngine;

  using UniRx;

  using UI.Utils;

  using Songs;
  using Gameplay;

  using UI;

  using Extensions;
  using Utilities;
  using Utilities.StateX;
  using MimeDex.Extensions;

  [RequireComponent(typeof(GridController))]
  public class InputsController: MonoBehaviour {

    private GridController controller;
    private readonly GridService service = StateManager.Put<GridService>();

    private bool forceReclick = false;

    private void Start() {
      controller = GetComponent<GridController>();
      // A teleport always forces a reclick, and a cancelled teleport does so only if the mouse
      // button is still held, so dragging resumes only after the button is released and pressed
      // again.
      service.OnActivateTeleport.Subscribe(n => forceReclick = true).AddTo(this);
      service.OnCancelTeleport.Subscribe(n => {
        if(Input.GetMouseButton(0)) {
          forceReclick = true;
        }
      }).AddTo(this);
    }

    private void Update() {
      if(service.Status != Statuses.Started) {
        return;
      }
      UpdateMouseControls();
      UpdateJoypadControls();
    }

    private void UpdateMouseControls() {
      if(Input.GetMouseButtonDown(0)) {
        for(var i = 0; i < controller.Starts.Count; i++) {
          if(RectTransformUtility.RectangleContainsScreenPoint(controller.Starts[i], Input.mousePosition, controller.Camera)) {
            // Clear first: SelectCurrentStart pops the one remaining step and adds the new start,
            // so the path ends up holding only that start.
            service.Clear();
            service.SelectCurrentStart(i);
            return;
          }
        }
      }

      if(Input.GetMouseButton(0) && !forceReclick) {
        var head = service.Head;
        var neck = service.Neck;

        GridStep step;
        if(!FindCellWithMouseOver(out step)) {
          return;
        }
        // Mouse moves never cut back to a teleport here; that happens on release.
        ComputePotentialStep(step, head, neck, false);
      } else if(Input.GetMouseButtonUp(0)) {
        controller.pathFacade.WrongPathUnset();
        forceReclick = false;
        GridStep step;
        if(FindCellWithMouseOver(out step)) {
          service.ClearLastTeleportIfIsCurrentStep(step);
        }
      } else if(Input.GetMouseButtonDown(1)) {
        service.ClearToLastTeleport();
      }
    }

    private bool FindCellWithMouseOver(out GridStep step) {
      foreach(var cell in controller.cells) {
        if(RectTransformUtility.RectangleContainsScreenPoint(cell, Input.mousePosition, controller.Camera)) {
          // Inverts SetupGrid's layout: with gridSize 100 and Height 4, a cell at (200, 300) maps
          // to (2, 0).
          step = new GridStep((int)(cell.anchoredPosition.x / cell.sizeDelta.x), (int)(service.Grid.Height - 1 - cell.anchoredPosition.y / cell.sizeDelta.y));
          return true;
        }
      }
      step = new GridStep();
      return false;
    }

    private void ComputePotentialStep(GridStep newStep, GridStep head, GridStep last, bool clearLastTeleport) {
      service.ComputePotentialStepWithTeleports(newStep, head, last, clearLastTeleport);
    }

    private void UpdateJoypadControls() {
      var head = service.Head;
      var neck = service.Neck;
      var right = IControl.Actions.RightPad;
      var left = IControl.Actions.LeftPad;
      var up = IControl.Actions.UpPad;
      var down = IControl.Actions.DownPad;

      if(IControl.Actions.NextInteractible.WasPressed) {
        SelectNextStartPoint(1);
      } else if(IControl.Actions.PreviousInteractible.WasPressed) {
        SelectNextStartPoint(-1);
      } else if(IsButtonActive(right)) {
        // Only one action is taken per frame, in this order. Down targets y + 1, which is a lower
        // row on screen because row 0 is drawn at the top.
        ComputePotentialStep(new GridStep(head.x + 1, head.y), head, neck, true);
      } else if(IsButtonActive(left)) {
        ComputePotentialStep(new GridStep(head.x - 1, head.y), head, neck, true);
      } else if(IsButtonActive(down)) {
        ComputePotentialStep(new GridStep(head.x, head.y + 1), head, neck, true);
      } else if(IsButtonActive(up)) {
        ComputePotentialStep(new GridStep(head.x, head.y - 1), head, neck, true);
      } else if(IControl.Actions.Cancel.WasPressed) {
        service.ClearToLastTeleport();
      } else {
        if(up.WasReleased || down.WasReleased || left.WasReleased || right.WasReleased) {
          controller.pathFacade.WrongPathUnset();
        }
      }
    }

    private bool IsButtonActive(InControl.PlayerAction action) {
      // WasRepeated lets a held pad keep stepping.
      return action.WasPressed || action.WasRepeated;
    }

    private void SelectNextStartPoint(int direction) {
      service.Clear();
      //find current
      var currentStart = service.CurrentStart.Value;
      var grid = service.Grid;
      var allStarts = grid.StartingPoints;
      // Finds the current start among the starting points by position only.
      var index = Array.FindIndex(allStarts, e => e.x == currentStart.x && e.y == currentStart.y);
      service.SelectCurrentStart((index + direction).DivMod(allStarts.Length));
    }
  }
}
