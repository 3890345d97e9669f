/*
 * Supplies balloon anchor offsets from two Spine bones, found by name in Start. Each offset is the
 * bone's world position minus this object's position, read on every access so that it follows the
 * animation. A bone that isn't found gives a zero offset, as does any read before Start.
 */
using Spine.Unity;
using UnityEngine;
using UnityEngine.Animations;
using Game.UI;
using Spine;
using DG.Tweening;

public class SpineBalloonPosition: MonoBehaviour, IBalloonPosition
{
    [SpineBone]
    public string UpperPositionBone = "Talk_Up";
    [SpineBone]
    public string LowerPositionBone = "Talk_Down";

    Bone upperPositionBone;
    Bone lowerPositionBone;

    SkeletonMecanim _mecanim;

    public Vector2 BalloonUpperPosition => upperPositionBone == null ? (Vector2)Vector3.zero : (Vector2)(upperPositionBone.GetWorldPosition(transform) - transform.position);
    public Vector2 BalloonLowerPosition => lowerPositionBone == null ? (Vector2)Vector3.zero : (Vector2)(lowerPositionBone.GetWorldPosition(transform) - transform.position);

    void Start()
    {
        _mecanim = GetComponent<SkeletonMecanim>();
        upperPositionBone = _mecanim.skeleton.FindBone(UpperPositionBone);
        lowerPositionBone = _mecanim.skeleton.FindBone(LowerPositionBone);
    }
}
