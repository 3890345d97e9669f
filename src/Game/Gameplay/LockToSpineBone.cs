/*
 * Moves a target transform each frame to the world position of a named Spine bone plus a fixed
 * offset. The bone is looked up once in Awake. LateUpdate refreshes the bone's world transform
 * before reading it, so the position reflects this frame's pose.
 */
using Spine;
using Spine.Unity;
using UnityEngine;

namespace Game.Gameplay
{
    [RequireComponent(typeof(ISkeletonAnimation))]
    public class LockToSpineBone : MonoBehaviour
    {
        [SerializeField, SpineBone]
        protected string boneName;
        [SerializeField]
        protected Transform target;
        [SerializeField]
        protected Vector3 offset;

        private Bone bone;
        private ISkeletonAnimation skeletonAnimation;

        private void Awake()
        {
            skeletonAnimation = GetComponent<ISkeletonAnimation>();
            bone = skeletonAnimation.Skeleton.FindBone(boneName);
        }

        private void LateUpdate()
        {
            bone.UpdateWorldTransform();
            target.position = bone.GetWorldPosition(transform) + offset;
        }
    }
}
