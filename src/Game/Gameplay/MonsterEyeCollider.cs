using Spine.Unity;
using UnityEngine;

namespace Game.Gameplay
{
	/// <summary>
	/// Keeps targetEye on the eye bone's screen position, placed at depth zPosition.
	/// </summary>
	[RequireComponent(typeof(SkeletonMecanim))]
	public class MonsterEyeCollider : MonoBehaviour
	{
		[SerializeField, SpineBone("", "", true, false)] protected string eyeBone;
		[SerializeField] protected float zPosition;
		[SerializeField, Tooltip("The actual object to move")] protected Transform targetEye;

		private SkeletonMecanim mecanim;
		private Spine.Bone bone;

		private void Start()
		{
			mecanim = GetComponent<SkeletonMecanim>();
			bone = mecanim.skeleton.FindBone(eyeBone);
		}

		private void LateUpdate()
		{
			// We need to update the world transform from our local space transformations before we can access it correctly
			// outside this class
			bone.UpdateWorldTransform();
			// Extract the raw world position
			var worldPosition = bone.GetWorldPosition(transform);
			// While extracting the Vector3 from the bone we lose the forward direction (which is usually Z for 2D games)
			// Since screen space uses x and y, its recommended to temporarily store it as screen space and simply replace the Z value with the new one
			var screenPos = Camera.main.WorldToScreenPoint(worldPosition);
			// Use a z value according to google and https://forum.unity.com/threads/screenpointtoray-with-orthographic-camera.196212/
			screenPos.z = zPosition - Camera.main.transform.position.z;
			// Everything computed, now set the eye position to the actual position in world space
			targetEye.position = Camera.main.ScreenToWorldPoint(screenPos);
		}
	}
}
