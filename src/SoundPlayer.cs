/*
 * Plays named clips one-shot through this object's AudioSource, looking each name up in one
 * serializable dictionary and its volume in another.
 */
using UnityEngine;
using Unity.CustomSerialization;
using System;

[Serializable]
public class AudioClipDictionary : SerializableDictionary<string, AudioClip>
{
}

[Serializable]
public class AudioClipVolumeDictionary : SerializableDictionary<string, float>
{
}

[RequireComponent(typeof(AudioSource))]
public class SoundPlayer : MonoBehaviour
{
	[SerializeField] protected AudioClipDictionary Sounds;
	[SerializeField] protected AudioClipVolumeDictionary Volumes;

	private AudioSource audioSource;

	void Awake()
	{
		audioSource = GetComponent<AudioSource>();
	}

	public void PlaySound(string audioName)
	{
		if (Sounds.ContainsKey(audioName))
		{
			// The volume stays set on the source between calls, so a name without a volume entry
			// resets it to 1 rather than keeping the last value.
			audioSource.volume = Volumes.ContainsKey(audioName) ? Volumes[audioName] : 1f;
			audioSource.PlayOneShot(Sounds[audioName]);
		}
		else
		{
			Debug.LogErrorFormat(this, "No such sound {0}", audioName);
		}
	}
}
