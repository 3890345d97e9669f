/*
 * Bends a Spine skeleton along path constraints and an IK constraint, switching each frame between
 * dragging and idle. UpdateReference picks the last conditional entry whose condition holds. When
 * an entry is active, UpdateDragging moves a bone to its transform, maps that x within size to a
 * path position, and blends toward the chosen path while the previous one fades out. When none is
 * active, UpdateLeaving eases the position back to valueOnIdle, fades the IK out and keeps only
 * the default path mixed. Start runs these steps with a huge speed so they snap; LateUpdate
 * advances them by deltaTime.
 */
using MimeDex.EventSystem;
using Spine;
using Spine.Unity;
using System.Linq;
using UnityEngine;

namespace Game.Gameplay
{
    [System.Serializable]
    public class ConditionalTransform
    {
        [SerializeField, EventCondition(EvaluationTypes.Predefined)]
        protected string condition;
        public string Condition => condition;

        [SerializeField]
        protected Transform reference;
        public Transform Reference => reference;

        [SerializeField]
        protected Vector3 offset;
        public Vector3 Offset => offset;

        [SerializeField]
        protected float valueCompensation;
        public float ValueCompensation => valueCompensation;

        [SerializeField]
        protected AnimationCurve curve = AnimationCurve.Linear(0, 0, 1, 1);
        public AnimationCurve Curve => curve;

        [SerializeField, SpinePathConstraint]
        protected string pathNameOverride;
        public string PathNameOverride => pathNameOverride;
    }

    [RequireComponent(typeof(SkeletonAnimation))]
    public class SpinePathConstraintController : MonoBehaviour
    {
        [SerializeField]
        protected ConditionalTransform[] conditionalReferences;

        [SerializeField, Header("Spine params"), SpinePathConstraint]
        protected string pathName;
        [SerializeField, SpineIkConstraint]
        protected string ikName;
        [SerializeField, SpineBone]
        protected string boneName;

        [SerializeField, Header("Interpolation params"), DraggablePoint(DraggablePoint.Refs.Transform)]
        protected Rect size;
        [SerializeField]
        protected float minValue = -0.67f;
        [SerializeField]
        protected float maxValue = 1f;
        [SerializeField]
        protected float valueOnIdle = -0.7f;

        [SerializeField]
        protected float ikSpeed = 3f;
        [SerializeField]
        protected float pathSpeed = 3f;

        [SerializeField, Header("Debug"), Readonly]
        protected float position;
        [SerializeField, Readonly, DraggablePoint(DraggablePoint.Refs.World)]
        protected Vector2 relativePoint;

        /// <summary>
        /// Null when no entry's condition holds; IsDragging is derived from it.
        /// </summary>
        public ConditionalTransform Reference { get; private set; }
        public bool IsDragging => Reference != null;

        private ISkeletonAnimation skeletonAnimation;
        private Skeleton skeleton;
        private PathConstraint path;
        /// <summary>
        /// previousPath is the constraint fading out after a switch; pathOverride is the one fading
        /// in, and it starts as the default path.
        /// </summary>
        private PathConstraint previousPath;
        private PathConstraint pathOverride;
        private IkConstraint ik;
        private Bone bone;

        /// <summary>
        /// Passed as the speed in Start so every MoveTowards step reaches its target at once.
        /// </summary>
        private const float MAX_SPEED = 99999;

        private void Start()
        {
            skeletonAnimation = GetComponent<ISkeletonAnimation>();
            skeleton = skeletonAnimation.Skeleton;
            path = skeleton.FindPathConstraint(pathName);
            ik = skeleton.FindIkConstraint(ikName);
            bone = skeleton.FindBone(boneName);

            path.TranslateMix = 1;
            path.RotateMix = 1;
            pathOverride = path;

            UpdateReference();
            if (IsDragging)
            {
                UpdateDragging(MAX_SPEED);
            }
            else
            {
                UpdateLeaving(MAX_SPEED);
            }
        }

        private void LateUpdate()
        {
            UpdateReference();
            if (IsDragging)
            {
                UpdateDragging(Time.deltaTime);
            }
            else
            {
                UpdateLeaving(Time.deltaTime);
            }
        }

        private void UpdateReference()
        {
            // LastOrDefault gives later entries priority: if entries A and B are both true, B
            // wins.
            var newTransform = conditionalReferences.LastOrDefault(e => ConditionParser.ParseExpression(e.Condition, false));
            // Reassigning only on change keeps previousPath and pathOverride stable while the same
            // entry stays active. When Reference becomes null, pathOverride keeps its last value,
            // so the next active entry fades out from that constraint.
            if (newTransform != Reference)
            {
                Reference = newTransform;
                if (Reference != null)
                {
                    previousPath = pathOverride;
                    pathOverride = Reference.PathNameOverride.IsNullOrEmpty() ? path : skeleton.FindPathConstraint(Reference.PathNameOverride);
                }
            }
        }

        private void UpdateLeaving(float speed)
        {
            // The step is scaled by the full value range rather than pathSpeed. With the defaults
            // that is (1 − (−0.67)) × deltaTime, covering the whole range in about one second.
            position = Mathf.MoveTowards(position, valueOnIdle, (maxValue - minValue) * speed);
            ik.Mix = Mathf.MoveTowards(ik.Mix, 0, speed * ikSpeed);
            path.Position = position;
            // Every path constraint is zeroed and then the default path is restored to full, so
            // any override is dropped at once rather than faded.
            foreach (var p in skeleton.PathConstraints)
            {
                p.TranslateMix = 0;
                p.RotateMix = 0;
            }
            path.TranslateMix = 1;
            path.RotateMix = 1;
        }

        private void UpdateDragging(float speed)
        {
            var reference = Reference;
            var transform = reference.Reference;
            ik.Mix = Mathf.MoveTowards(ik.Mix, 1, speed * ikSpeed);
            var targetPosition = 0f;
            if (transform != null)
            {
                // The reference point plus offset is converted into this object's local space
                // before being written to the bone.
                var localPosition = this.transform.InverseTransformPoint(transform.position + reference.Offset);
                bone.SetLocalPosition(localPosition);
                // For example, size.xMin 0 and width 10 with the reference at x 5 give 0.5 before
                // the curve. Without a transform, the fraction stays 0.
                targetPosition = reference.Curve.Evaluate((transform.position.x - size.xMin) / size.width);
            }
            // With the defaults, a curve result of 0.5 gives −0.67 + 0.5 × 1.67 = 0.165, plus
            // ValueCompensation.
            targetPosition = minValue + targetPosition * (maxValue - minValue) + reference.ValueCompensation;
            position = Mathf.MoveTowards(position, targetPosition, pathSpeed * speed);
            // Every constraint except the incoming and outgoing ones is cut to zero at once.
            foreach (var p in skeleton.PathConstraints)
            {
                if (pathOverride != p && previousPath != p)
                {
                    p.TranslateMix = 0;
                    p.RotateMix = 0;
                }
            }
            // The outgoing constraint follows the same position while its mixes fade to zero at
            // pathSpeed, so the two paths cross-fade.
            if (previousPath != null && previousPath != pathOverride)
            {
                previousPath.Position = position;
                previousPath.TranslateMix = Mathf.MoveTowards(previousPath.TranslateMix, 0, speed * pathSpeed);
                previousPath.RotateMix = Mathf.MoveTowards(previousPath.RotateMix, 0, speed * pathSpeed);
            }
            pathOverride.Position = position;
            pathOverride.TranslateMix = Mathf.MoveTowards(pathOverride.TranslateMix, 1, speed * pathSpeed);
            pathOverride.RotateMix = Mathf.MoveTowards(pathOverride.RotateMix, 1, speed * pathSpeed);
        }
    }
}
