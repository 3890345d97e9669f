/*
 * Each frame maps the subject's distance from this transform to a value from 0 to 1 and raises
 * onChange only when that value changes. The value is 1 inside innerRadius, 0 at or beyond
 * outerRadius, and linear in between.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Game.Utilities
{
    [System.Serializable]
    public class FloatEvent : UnityEvent<float> { }

    public class CircleGradientActivationArea : MonoBehaviour
    {
        [SerializeField]
        protected Transform subject;

        [SerializeField]
        protected float innerRadius = 1f;

        [SerializeField]
        protected float outerRadius = 2f;

        [SerializeField]
        protected FloatEvent onChange;

        /// <summary>
        /// Starts at 0, so no event fires until the subject first comes within outerRadius.
        /// </summary>
        private float currentValue;

        private void Update()
        {
            float newValue = ComputeValue();

            if (currentValue != newValue)
            {
                currentValue = newValue;
                onChange.Invoke(newValue);
            }
        }

        private float ComputeValue()
        {
            if (subject == null) return 0f;

            if (outerRadius <= innerRadius)
            {
                Debug.LogError("outerRadius must be greater than innerRadius");
                return 0f;
            }

            // Distance is measured in 3D, so a difference in z counts too.
            float distance = (subject.position - transform.position).magnitude;
            if (distance >= outerRadius) return 0f;

            if (distance < innerRadius) return 1f;

            // Inner 1, outer 3 and distance 2 give 1 - (1 / 2) = 0.5.
            return 1f - ((distance - innerRadius) / (outerRadius - innerRadius));
        }

        private void OnDrawGizmosSelected()
        {
            Gizmos.color = Color.red;
            Gizmos.DrawWireSphere(transform.position, innerRadius);

            Gizmos.color = Color.green;
            Gizmos.DrawWireSphere(transform.position, outerRadius);
        }
    }
}
