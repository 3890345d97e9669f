/*
 * Base for UI sound components: plays a clip through AudioManager unless the clip is null or the
 * static NoSound flag is set. NoSound is shared by every instance, so one caller can silence all
 * UI sounds for a moment.
 */
using Game.Audio;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Game.UI.Utils
{
	public class UISound : MonoBehaviour
	{

		public static bool NoSound;

		protected virtual void Play(SoundEffect sound)
		{
			// Builds the volume and pitch options from the SoundEffect itself.
			if (sound != null && !NoSound)
				AudioManager.Instance.PlaySound(sound.Clip, Params.Put("volume", sound.Volume, "pitch", sound.Pitch));
		}

		protected virtual void Play(AudioClip clip, Params options = null)
		{
			if (clip != null && !NoSound)
				AudioManager.Instance.PlaySound(clip, options);
		}
	}
}
