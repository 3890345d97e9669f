using UnityEngine;

namespace Game.Effects.Cinemachine
{
    /// <summary>Sways its object gently around where it stood when enabled, and puts it back when disabled.</summary>
    public class Wiggle : MonoBehaviour
    {
        [SerializeField] protected Vector2 Amplitude = new Vector2(0.05f, 0.03f);
        [SerializeField] protected float Frequency = 0.5f;

        Vector3 origin;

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
            float phase = Time.time * Frequency * 2f * Mathf.PI;
            transform.localPosition = origin + new Vector3(Amplitude.x * Mathf.Sin(phase), Amplitude.y * Mathf.Sin(phase * 2f), 0f);
        }
    }
}
