/*
 * Describes a joint gear placed in a slot next to cell (X, Y). The slot type picks a horizontal,
 * vertical or diagonal offset. That offset drives both its interleaved full-grid position and the
 * half-cell distance checks that find neighbouring joints and grid gears.
 */
using MimeDex.EventSystem;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Directions = MimeDex.EventSystem.Directions;

namespace Game.Songs.Mother.Minigame {
  public class PlacedJointGear : IPlacedJointGear, IRotableGear {
    private float deltaAngle = 0;
    public int X { get; private set; }
    public int Y { get; private set; }

    public CellSlotTypes Type { get; private set; }
    public IJointGear Gear { get; private set; }

    public float RotationMultiplier => Gear.RotationMultiplier;
    
    public float Angle { get; private set; }

    public PlacedJointGear(IJointGear gear, CellSlotTypes type, int x, int y) {
      X = x;
      Y = y;
      Gear = gear;
      Type = type;
    }

    public Vector2Int FullPosition {
      get {
        // Full coordinates are DistanceVector doubled: X 1, Y 2 gives (2,5) horizontal, (3,5)
        // diagonal and (3,4) vertical. Unknown types fall back to vertical.
        switch(Type) {
          case CellSlotTypes.Horizontal:
            return new Vector2Int(X * 2, Y * 2 + 1);
          case CellSlotTypes.Diagonal:
            return new Vector2Int(X * 2 + 1, Y * 2 + 1);
          case CellSlotTypes.Vertical:
          default:
            return new Vector2Int(X * 2 + 1, Y * 2);
        }
      }
    }
    
    internal Vector2 DistanceVector {
      get {
        switch(Type) {
          case CellSlotTypes.Horizontal:
            return new Vector2(X, Y + 0.5f);
          case CellSlotTypes.Diagonal:
            return new Vector2(X + 0.5f, Y + 0.5f);
          case CellSlotTypes.Vertical:
          default:
            return new Vector2(X + 0.5f, Y);
        }
      }
    }

    public void AddAngle(float angle) {
      // Overwrites any pending delta without checking for a conflicting direction.
      deltaAngle = angle;
    }

    public void ApplyAngle() {
      Angle += deltaAngle;
      deltaAngle = 0;
    }

    public void ResetDeltaAngle() {
      deltaAngle = 0;
    }

    public void ResetAngle() {
      deltaAngle = 0;
      Angle = 0;
    }

    public bool IsJointNear(PlacedJointGear other) {
      // Distances are in cells: a horizontal joint at (1, 2.5) and a diagonal one at (1.5, 2.5)
      // are 0.5 apart and count as near.
      return (other.DistanceVector - DistanceVector).magnitude <= 0.5f;
    }

    public bool IsAdjacent(int x, int y) {
      float magnitude = (new Vector2(x, y) - DistanceVector).magnitude;

      // A diagonal slot touches four cells about 0.71 away, so it needs the larger radius;
      // horizontal and vertical slots touch two cells exactly 0.5 away.
      if (Type == CellSlotTypes.Diagonal) {
        return magnitude <= 1f;
      } else {
        return magnitude <= 0.5f;
      }
    }

    public IEnumerable<PlacedGridGear> GetLinked(IEnumerable<PlacedGridGear> gears) {
      return gears.Where(e => LinksSlotsWithGridGear(e));
    }
    
    private bool LinksSlotsWithGridGear(PlacedGridGear gear) {
      foreach (Directions direction in Gear.Directions) {
        // Doubling turns the half-cell offset into integers: a diagonal joint at (1.5, 2.5) and a
        // gear at (1, 2) give (-1, -1).
        Vector2 cellDirection = (new Vector2(gear.X, gear.Y) - DistanceVector) * 2;
        
        if (direction.MatchesCoordinates((int) cellDirection.x, (int) cellDirection.y)) {
          return true;
        }
      }

      return false;
    }
  }
}
