using UnityEngine;

namespace Game.Effects.Cinemachine
{
    /// <summary>
    /// A slow idle sway added on top of wherever this object is (moves made meanwhile are kept); disabling takes it off.
    /// </summary>
    public class Wiggle : MonoBehaviour
    {
        [SerializeField] protected Vector2 amplitude = new Vector2(0.1f, 0.05f);
        [SerializeField] protected float frequency = 0.3f;

        private Vector3 offset;

        void OnDisable()
        {
            transform.localPosition -= offset;
            offset = Vector3.zero;
        }

        void Update()
        {
            float phase = Time.time * frequency * 2f * Mathf.PI;
            var next = new Vector3(Mathf.Sin(phase) * amplitude.x, Mathf.Sin(phase * 1.7f) * amplitude.y);
            transform.localPosition += next - offset;
            offset = next;
        }
    }
}
