using UnityEngine;

namespace Game.Effects.Cinemachine
{
    /// <summary>
    /// A slow idle sway of this object around where it stood when enabled; disabling puts it back.
    /// </summary>
    public class Wiggle : MonoBehaviour
    {
        [SerializeField] protected Vector2 amplitude = new Vector2(0.1f, 0.05f);
        [SerializeField] protected float frequency = 0.3f;

        private Vector3 origin;

        void OnEnable()
        {
            origin = transform.localPosition;
        }

        void OnDisable()
        {
            transform.localPosition = origin;
        }

        void Update()
        {
            float phase = Time.time * frequency * 2f * Mathf.PI;
            transform.localPosition = origin + new Vector3(Mathf.Sin(phase) * amplitude.x, Mathf.Sin(phase * 1.7f) * amplitude.y);
        }
    }
}
