/*
 * Describes one sound with its volume and pitch. Play sends it to the global AudioManager when no
 * AudioSource is given; otherwise it plays as a one-shot on that source with the volume scaled by
 * volumeMultiplier.
 */
using UnityEngine;
using Game.Audio;
using MimeDex.Extensions;

namespace Game.Utilities {

    [ System.Serializable ]
    public class AudioInfo {

        [ Required  ]
        [ SerializeField ]
        protected AudioClip clip;

        [ Range ( 0f, 1f ) ]
        [ SerializeField ]
        protected float volume = 1f;

        [ Range ( -3f, 3f ) ]
        [ SerializeField ]
        protected float pitch = 1f;

        public float DebounceTime { get; set; }
        public float LastPlayTime { get; set; }

        public void Play ( AudioSource audioSource = null, float volumeMultiplier = 1f ) {

            // Debounce: with DebounceTime 0.2 and a last play at 10.0, a call at 10.1 is dropped
            // and one at 10.25 plays; a DebounceTime of 0 or less never drops a call.
            if ( ( DebounceTime > 0f ) && ( Time.time - LastPlayTime < DebounceTime ) ) {

                return;
            }

            LastPlayTime = Time.time;

            if ( audioSource == null ) {

                GlobalBehaviour<AudioManager>.Instance.PlaySound ( clip, Params.Put ( "volume", volume, "pitch", pitch ) );
            }
            else {

                audioSource.pitch = pitch;
                audioSource.volume = volume * volumeMultiplier;
                audioSource.PlayOneShot ( clip );
            }
        }
    }
}
