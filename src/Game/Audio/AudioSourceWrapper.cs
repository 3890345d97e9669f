/*
 * Sets the attached AudioSource's volume every frame to the product of two serialized 0–1 values,
 * for example 0.8 × 0.5 gives 0.4, overwriting any volume set on the source elsewhere.
 */
using UnityEngine;
using DG.Tweening;

namespace Game.Audio
{
    [RequireComponent(typeof(AudioSource))]
    public class AudioSourceWrapper : MonoBehaviour
    {
        [Range(0.0f, 1.0f)]
        [SerializeField] protected float Volume;

        [Range(0.0f, 1.0f)]
        [SerializeField] protected float VolumeMultiplier;

        AudioSource audioSource;

        void Awake()
        {
            audioSource = GetComponent<AudioSource>();
        }

        void Update()
        {
            audioSource.volume = Volume * VolumeMultiplier;
        }
    }
}
