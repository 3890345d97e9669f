/*
 * Places and fades a reflection along a Bezier spline according to a source transform's horizontal
 * position between two reference x values. The source x plus offset maps to a fraction, with
 * from.x giving 0 and to.x giving 1. That fraction picks the spline point, the skeleton alpha from
 * alphaCurve, and the x scale from scaleCurve. The component runs in edit mode too, and Update
 * calls Start every frame so the component references are fetched before use in either mode.
 */
using Spine;
using Spine.Unity;
using UnityEngine;

namespace Game.Gameplay
{
    [ExecuteAlways]
    [RequireComponent(typeof(BezierSpline))]
    [RequireComponent(typeof(ISkeletonAnimation))]
    public class Reflection : MonoBehaviour
    {
        [SerializeField]
        protected Transform source;
        [SerializeField]
        protected Vector3 offset;
        [SerializeField, Header("Color params"), DraggablePoint(DraggablePoint.Refs.Transform)]
        protected AnimationCurve alphaCurve = AnimationCurve.Linear(0, 0, 1, 1);
        [SerializeField, Header("Scale params"), DraggablePoint(DraggablePoint.Refs.Transform)]
        protected AnimationCurve scaleCurve = AnimationCurve.Linear(0, 0, 1, 1);
        [SerializeField, Header("Position reference"), DraggablePoint(DraggablePoint.Refs.Transform)]
        protected Vector2 from;
        [SerializeField, DraggablePoint(DraggablePoint.Refs.Transform)]
        protected Vector2 to;
        [SerializeField, Readonly]
        protected float value;

        private ISkeletonAnimation skeletonAnimation;
        private BezierSpline spline;

        private void Start()
        {
            skeletonAnimation = GetComponent<ISkeletonAnimation>();
            spline = GetComponent<BezierSpline>();
        }

        private void Update()
        {
            Start();
            if (source == null) return;
            var sourcePosition = source.position + offset;
            // For example, from.x 0, to.x 10 and a source at x 2.5 give 0.25; equal from.x and
            // to.x divide by zero.
            value = (sourcePosition.x - from.x) / (to.x - from.x);
            transform.position = spline.GetPoint(value);
            // Outside the 0..1 range the reflection is fully transparent, while position and scale
            // are still computed from the out-of-range value.
            if (value < 0 || value > 1)
            {
                skeletonAnimation.Skeleton.A = 0;
            }
            else
            {
                skeletonAnimation.Skeleton.A = alphaCurve.Evaluate(value);
            }
            transform.localScale = new Vector3(scaleCurve.Evaluate(value), 1, 1);
        }
    }
}
