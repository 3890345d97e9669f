/*
 * Holds one fixed grid gear's position, status and angle. Rotation has two phases: AddAngle stores
 * a pending delta and ApplyAngle commits it to the observable angle.
 */
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using MimeDex.EventSystem;
using Game.Utilities;

namespace Game.Songs.Mother.Minigame {
  
  public class PlacedGridGear : IPlacedGridGear, IRotableGear {
    private float deltaAngle ;
    
    public int X { get; private set; }
    public int Y { get; private set; }
    
    public IGridGear Gear { get; private set; }
    public ReactiveProperty<float> AngleObs { get; private set; } = new ReactiveProperty<float>();
    public float Angle => AngleObs.Value;
    public float LastDirection { get; private set; }
    
    public Sprite Image => Gear.Image;

    public PlacedGridGearStatuses Status { get; set; }

    public PlacedGridGear(IGridGear gear, int x, int y) {
      X = x;
      Y = y;
      
      Gear = gear;
    }

    public void AddAngle(float angle) {
      // A pending delta may be repeated but not contradicted: pending 90 then 90 is accepted,
      // while pending 90 then -90 logs and throws IncompatibleAngleException.
      if (deltaAngle == 0 || deltaAngle == angle) {
        deltaAngle = angle;
        // Mathf.Sign returns 1 for zero, so adding 0 records a positive direction.
        LastDirection = Mathf.Sign(deltaAngle);
        return;
      }
      
      Debug.LogFormat("Tried to assign {0} on {1} at {2},{3}", deltaAngle, angle, X, Y);
      
      throw new IncompatibleAngleException();
    }

    public void ApplyAngle() {
      AngleObs.Value += deltaAngle;
      deltaAngle = 0;
    }

    public void ResetDeltaAngle() {
      deltaAngle = 0;
    }
    
    public void ResetAngle() {
      if (Angle != 0) {
        Debug.LogFormat("Reset angle to ({0}, {1})", X, Y);
      }
      
      AngleObs.Value = 0;
      deltaAngle = 0;
    }

    public IEnumerable<Directions4> GetDirections(Directions4 direction) {
      return Gear.GetPaths(Angle, direction);
    }

    public override string ToString() {
      return "({0},{1}|{2})".FormatWith(X, Y, Angle);
    }
  }
}
