/*
 * Plays the AudioInfo configured for a mood voice; Silent plays nothing.
 */
using Game.Utilities;
using UnityEngine;

namespace Game.UI {
	public class MoodVoicesHandler : MonoBehaviour
    {
		[SerializeField] protected MoodVoicesDictionary sounds;

        public void Play(MoodVoices voice) 
        {
            if(voice == MoodVoices.Silent) {
                return;
            }

            // A missing entry logs an error and returns instead of throwing.
            if(!sounds.ContainsKey(voice)) { 
                Debug.LogError($"No such sound for {voice} in {this.name}");
                return;
            }

            sounds[voice].Play();
        }
    }
}
