/*
 * Wraps another IJointGear and forwards all four of its properties; as a separate object, it does
 * not equal the wrapped gear by reference.
 */
using MimeDex.EventSystem;
using UnityEngine;

namespace Game.Songs.Mother.Minigame {
  public class RuntimeJoint : IJointGear {
    private readonly IJointGear gear;

    public RuntimeJoint(IJointGear gear) {
      this.gear = gear;
    }

    public DirectionMask Directions => gear.Directions;
    public GearPlacements Placement => gear.Placement;
    public float RotationMultiplier => gear.RotationMultiplier;
    public GameObject Prefab => gear.Prefab;
  }
}
