/*
 * Lets the inspector drive two Spine path constraints, an IK constraint and a bone directly, in
 * edit mode as well as play mode. OnEnable looks up whichever named parts are set and subscribes
 * to the skeleton's UpdateLocal callback. OnDisable removes that same handler, so enable/disable
 * cycles do not stack subscriptions. Update cross-fades the two paths with a single mix value and
 * sets the IK mix, while the callback moves the bone to ikAnchor during the skeleton update.
 */
using Spine;
using Spine.Unity;
using UnityEngine;

namespace Game.Gameplay
{
    [ExecuteAlways]
    [RequireComponent(typeof(ISkeletonAnimation))]
    public class SpinePathConstraintDebugger : MonoBehaviour
    {
        [SerializeField, SpinePathConstraint]
        protected string pathName1;
        [SerializeField, SpinePathConstraint]
        protected string pathName2;
        [SerializeField]
        protected float position;
        [SerializeField]
        protected float mix;

        [SerializeField, Header("IK"), SpineIkConstraint]
        protected string ikName;
        [SerializeField, SpineBone]
        protected string boneName;
        [SerializeField]
        protected float ikMix;
        [SerializeField, DraggablePoint(DraggablePoint.Refs.Transform)]
        protected Vector3 ikAnchor;

        private ISkeletonAnimation skeletonAnimation;
        private Skeleton skeleton;
        private PathConstraint path1;
        private PathConstraint path2;
        private IkConstraint ik;
        private Bone bone;

        private void OnEnable()
        {
            skeletonAnimation = GetComponent<ISkeletonAnimation>();
            skeleton = GetComponent<ISkeletonAnimation>().Skeleton;
            // Each lookup is skipped only when its name is null, leaving the reference null so
            // Update and MoveBoneUpdate skip that part.
            path1 = pathName1 != null ? skeleton.FindPathConstraint(pathName1) : null;
            path2 = pathName2 != null ? skeleton.FindPathConstraint(pathName2) : null;
            ik = ikName != null ? skeleton.FindIkConstraint(ikName) : null;
            bone = boneName != null ? skeleton.FindBone(boneName) : null;
            skeletonAnimation.UpdateLocal += MoveBoneUpdate;
        }

        private void OnDisable()
        {
            skeletonAnimation.UpdateLocal -= MoveBoneUpdate;
        }

        private void Update()
        {
            if (path1 != null)
            {
                // The two path mixes always sum to 1: mix 0.25 gives path1 0.75 and path2 0.25,
                // both at the same position.
                path1.TranslateMix = 1 - mix;
                path1.RotateMix = 1 - mix;
                path1.Position = position;
            }
            if (path2 != null)
            {
                path2.TranslateMix = mix;
                path2.RotateMix = mix;
                path2.Position = position;
            }
            if (ik != null)
            {
                ik.Mix = ikMix;
            }
        }

        /// <summary>
        /// Runs from UpdateLocal, so the bone position is written during the skeleton's own update
        /// rather than in this component's Update.
        /// </summary>
        private void MoveBoneUpdate(ISkeletonAnimation s)
        {
            if (bone == null) return;
            // ikAnchor is converted from world space into this object's local space before being
            // set on the bone.
            var localPosition = transform.InverseTransformPoint(ikAnchor);
            bone.SetLocalPosition(localPosition);
        }
    }
}
