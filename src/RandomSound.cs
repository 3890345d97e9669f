/*
 * Each time Play is called, plays a clip drawn from RandomClip on the required AudioSource, which
 * Start caches.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class RandomSound : MonoBehaviour
{
	public RandomSoundObject RandomClip;
	AudioSource source;

	void Start()
	{
		source = GetComponent<AudioSource>();
	}

	public void Play()
	{
		source.clip = RandomClip.Sample;
		source.Play();
	}
}
