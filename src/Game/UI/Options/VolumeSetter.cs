/*
 * Links a slider to one exposed audio mixer parameter on a logarithmic scale and saves the value
 * in decibels under the same name in PlayerPrefs.
 */
using Game.Audio;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using MimeDex.Extensions;

namespace Game.UI.Options
{
	public class VolumeSetter : MonoBehaviour
	{
		public AudioMixerGroup mixer;
		public string ParameterName;
		
		private void Start () 
		{
			float volume = GlobalBehaviour<AudioManager>.Instance.LoadVolumeFromSettings(mixer, ParameterName);
			// The inverse of SetVolume, so a stored 0 dB gives a slider value of 1.
			volume = Mathf.Exp(volume / 10f);
			GetComponent<Slider>().value = volume;
		}

		public void SetVolume(float volume)
		{
			// Uses the natural log, so 0.5 gives about -6.9 dB and 0 gives negative infinity,
			// which the clamp raises to -80.
			float mixerVolume = 10 * Mathf.Log(volume);
			if (mixerVolume < -80f)
				mixerVolume = -80f;
			
			mixer.audioMixer.SetFloat(ParameterName, mixerVolume);
			PlayerPrefs.SetFloat(ParameterName, mixerVolume); 
		}
	}
}
