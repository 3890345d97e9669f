/*
 * Tracks the carillon puzzle. Init builds a CarillonGrid from the carillon. Placement, removal and
 * rotation calls go to the grid and then call Update. CachePaths runs on every StateChanged
 * emission: it recomputes the path from Lucy, marks each grid gear, and sets Status to Completed
 * on success. Rotation results go out through OnRotate or OnConflict, and DraggingGear lets
 * controllers announce which joint is being dragged. Init must run before any member that reads
 * Grid or Carillon, and Clear nulls both again.
 */
using System.Collections.Generic;
using System.Linq;
using Game.Songs.Mother.Minigame;
using Game.Utilities;
using Game.Utilities.StateX;
using UniRx;
using UnityEngine;

namespace Game.Songs.Mother.Minigame {
  public class CarillonService : BaseService {
    // Dynamic data
    private HashSet<Step> steps = new HashSet<Step>();
    
    // State
    public ReactiveProperty<Statuses> Status { get; } = new ReactiveProperty<Statuses>();
    public ReactiveProperty<IJointGear> DraggingGear { get; } = new ReactiveProperty<IJointGear>();

    public Subject<float> OnRotate { get; } = new Subject<float>();
    public Subject<float> OnConflict { get; } = new Subject<float>();

    public float Angle { get; private set; }
    
    private Carillon Carillon { get; set; }
    public CarillonGrid Grid { get; private set; }
    
    public float CellSize { get; private set; }
    public int StepsCount => steps.Count;
    /// <summary>
    /// Full coordinates double each cell index, as in PlacedJointGear.FullPosition, so a width of 4
    /// gives columns 0 to 6, seven in all.
    /// </summary>
    public int FullWidth => Grid.Width * 2 - 1;

    public CarillonService() {
      StateChanged.Subscribe(d => { CachePaths(); }).AddTo(this);
    }

    public override void Dispose() {
      base.Dispose();

      OnRotate.Dispose();
      OnConflict.Dispose();
      Status.Dispose();
      DraggingGear.Dispose();
    }
    
    public void CachePaths() {
      UpdateAngle();
      
      steps = Grid.GetPaths(Carillon.Lucy);

      foreach (PlacedGridGear gear in Grid.Items) {
        gear.Status = PlacedGridGearStatuses.None;
      }

      // Collision wins over success: if any monster step is on the path, every traversed gear is
      // marked Collision even when all goals are reached. All on an empty goal set is true, so
      // with no goals a collision-free path counts as success.
      bool hasCollision = Carillon.Monsters.Any(monster => steps.Contains(monster));
      bool allGoalsReached = Carillon.Goals.All(g => steps.Contains(g));
      
      foreach (Step step in steps) {
        PlacedGridGear gear = Grid.At(step.Position.x, step.Position.y);

        if (hasCollision) {
          gear.Status = PlacedGridGearStatuses.Collision;
        } else if (allGoalsReached) {
          gear.Status = PlacedGridGearStatuses.Success;
        } else {
          gear.Status = PlacedGridGearStatuses.Traversed;
        }
      }

      // Success can only be found when the path has steps, since gears get a status only from
      // steps.
      if (Grid.Items.Any(e => e.Status == PlacedGridGearStatuses.Success)) {
        Status.Value = Statuses.Completed;
      }
    }

    public void Init(Carillon carillon, float cellSize) {
      Carillon = carillon;
      Grid = new CarillonGrid(carillon);
      CellSize = cellSize;
    }

    public PlacedJointGear PutByCoordinate(IJointGear gear, int x, int y) {
      PlacedJointGear placedJoint = Grid.PutByCoordinate(gear, x, y);

      if (placedJoint != null) {
        Update();
      }

      return placedJoint;
    }

    public bool RemovePlaced(int x, int y) {
      bool removed = Grid.RemovePlaced(x, y);

      if (removed) {
        Update();
      }

      return removed;
    }

    public bool RemovePlaced(PlacedJointGear gear) {
      bool removed = Grid.RemovePlaced(gear);

      if (removed) {
        Update();
      }

      return removed;
    }

    public IEnumerable<Directions4> GetActiveDirectionsAt(IPlacedGridGear gear) {
      return steps
        .Where(s => s.Position.x == gear.X && s.Position.y == gear.Y)
        .Select(s => s.Direction);
    }

    public bool IsLinkedWithStart(IPlacedGridGear gear) {
      return Grid.MainLinkedGroup.Contains(gear);
    }

    public bool IsLinkedWithStart(IPlacedJointGear joint) {
      return Grid.MainLinkedGroup.Contains(joint);
    }

    public bool Contains(Step step) {
      return steps.Contains(step);
    }

    private void UpdateAngle() {
      Vector2Int lucyPosition = Carillon.Lucy.Position;
      Grid.ResetRotation(lucyPosition.x, lucyPosition.y);
    }

    public bool RotateBy(float delta) {
      Vector2Int lucyPosition = Carillon.Lucy.Position;
      // The current angle is read before the reset. C# % keeps the dividend's sign, so 270 + 180
      // gives 90 while 0 - 90 gives -90.
      Angle = (Grid.At(lucyPosition.x, lucyPosition.y).Angle + delta) % 360;
      Grid.ResetRotation(lucyPosition.x, lucyPosition.y);

      bool success = Grid.ApplyRotationDeltaAt(lucyPosition.x, lucyPosition.y, delta);
      
      // Update runs whether or not the rotation applied, then exactly one of the two events fires
      // with the requested delta.
      Update();

      if (success) {
        OnRotate.OnNext(delta);
        return success;
      }

      OnConflict.OnNext(delta);
      return success;
    }

    public void Clear() {
      Carillon = null;
      Grid = null;
    }
  }
}
