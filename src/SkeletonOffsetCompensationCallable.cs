/*
 * Two event-callable coroutines record a bone's world position by name and later shift a target by
 * how far that bone has moved since. A snapshot must exist for a bone name before that bone is
 * compensated; snapshots are kept and overwritten per name.
 */
using MimeDex.Extensions;
using Spine;
using Spine.Unity;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(ISkeletonAnimation))]
public class SkeletonOffsetCompensationCallable : MonoBehaviour, IEventCallable
{
	[SerializeField] protected Transform offsetTarget;

	private readonly Dictionary<string, Vector3> bonePositionShapshots = new Dictionary<string, Vector3>();

	protected ISkeletonAnimation skeletonAnimation;

	void Start()
	{
		skeletonAnimation = GetComponent<ISkeletonAnimation>();
	}

	[EventCallable]
	IEnumerator SnapshotBonePosition(string boneName)
    {
		Bone bone = skeletonAnimation.Skeleton.FindBone(boneName);
		// Updating the world transform first makes the read position match the current pose.
		bone.UpdateWorldTransform();
		bonePositionShapshots[boneName] = bone.GetWorldPosition(transform);
		yield return 0;
    }

	[EventCallable]
	IEnumerator CompensateBonePosition(string boneNameAndAnimation)
    {
		var data = boneNameAndAnimation.Split('|');
		string boneName = data[0];
		string animationName = data.Length > 1 ? data[1] : null;
		if (!bonePositionShapshots.ContainsKey(boneName))
		{
			Debug.LogErrorFormat("No such shapshot for bone {0}", boneName);
			yield break;
		}
		Bone bone = skeletonAnimation.Skeleton.FindBone(boneName);
		bone.UpdateWorldTransform();
		// The offset is measured before any animation plays. Given "bone|anim", it plays anim
		// between two yields, then moves offsetTarget, or this transform when offsetTarget is
		// unset.
		Vector3 offset = bone.GetWorldPosition(this.transform) - bonePositionShapshots[boneName];
		if(animationName != null)
        {
			yield return 0;
			GetComponent<Animator>().Play(animationName);
			yield return 0;
		}
		if (offsetTarget != null)
			offsetTarget.position += offset;
		else
			transform.position += offset;
		yield return 0;
	}
}
