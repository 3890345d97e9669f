/*
 * On Start, routes AudioSources to the AudioManager's mixer groups: the music group when the
 * output type is Music, and the SFX group for any other type.
 */
using MimeDex.Extensions;
using Game.Audio;
using UnityEngine;

namespace Game.Utilities
{
    public class AudioSourceAddressableFix : MonoBehaviour
    {
        [SerializeField]
        protected AudioSourceOutputType audioSourceOutputType;

        [SerializeField]
        protected bool isRecursive;

        // Start is called before the first frame update
        void Start()
        {
            // Recursive mode also covers inactive children; otherwise only sources on this
            // GameObject change. Sources added after Start keep their current output.
            var sources = (isRecursive) ? GetComponentsInChildren<AudioSource>(true) : GetComponents<AudioSource>();

            foreach (var audioSource in sources)
            {
                if (audioSourceOutputType == AudioSourceOutputType.Music)
                {
                    audioSource.outputAudioMixerGroup = GlobalBehaviour<AudioManager>.Instance.GetMusicAudioMixer();
                }
                else
                {
                    audioSource.outputAudioMixerGroup = GlobalBehaviour<AudioManager>.Instance.GetSFXAudioMixer();
                }
            }
        }
    }
}
