/*
 * Each call to Footstep plays one random clip at a random pitch, unless the call comes within
 * Debounce seconds of the last played step. Clips come from TaggedAudios under currentTag when
 * that tag is set, and from DefaultAudios otherwise. The static Muted flag silences every handler
 * at once.
 */
using Unity.CustomSerialization;
using UnityEngine;

namespace Game.Effects
{
    /// <summary>
    /// Map from a tag string to its clips that the inspector can serialize.
    /// </summary>
    [System.Serializable]
    public class SoundDictionary : SerializableDictionary<string, AudioClip[]> { }


    [RequireComponent(typeof(AudioSource))]
    public class FootstepsHandler : MonoBehaviour
    {
        public static bool Muted = false;

        [SerializeField] protected AudioClip[] DefaultAudios = null;
        [SerializeField] protected SoundDictionary TaggedAudios = null;
        [SerializeField] protected float MinPitch = 0.8f;
        [SerializeField] protected float MaxPitch = 1.2f;
        [SerializeField] protected float Debounce = 0.1f;

        private AudioSource audioSource;
        private string currentTag = null;
        private float lastSoundTime = 0f;

        void Start()
        {
            audioSource = GetComponent<AudioSource>();
        }

        public void Footstep()
        {
            if (!enabled) return;
            if (Muted) return;

            // With Debounce at 0.1, a call at 5.05 s after a step at 5.00 s is dropped.
            // lastSoundTime only advances when a clip plays.
            if (Time.time - lastSoundTime < Debounce) return;

            var currentAudios = DefaultAudios;
            if (currentTag != null)
                TaggedAudios.TryGetValue(currentTag, out currentAudios);
            
            lastSoundTime = Time.time;
            // The float overload of Random.Range includes both ends, so the pitch lies in
            // [MinPitch, MaxPitch].
            audioSource.pitch = UnityEngine.Random.Range(MinPitch, MaxPitch);
            audioSource.PlayOneShot(currentAudios.Sample());
        }
    }
}
