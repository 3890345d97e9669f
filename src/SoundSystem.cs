/*
 * Serializable sound data. RandomSoundObject picks a random clip, optionally never the same as the
 * previous pick, and SoundEffect holds a clip with its volume and pitch.
 */
using UnityEngine;

[System.Serializable]
public class RandomSoundObject: ISampledSound
{
	[SerializeField]
	public AudioClip[] Clips;
	public bool AvoidRepetition;
	int lastSoundIndex = -1;

	public AudioClip Sample
	{
		get 
		{
			if (Clips.Length == 0)
			{
				Debug.LogError("NO SUCH SOUND TO EXTRACT!");
				return null;
			}
			if (Clips.Length == 1)
				return Clips[0];

			if (AvoidRepetition) {
				// Redraws until the index differs from the last one, so with exactly two clips the
				// picks alternate.
				lastSoundIndex = ExtractRandomWithNoRepetition(0, Clips.Length, lastSoundIndex);
				return Clips[lastSoundIndex];
			}

			return Clips[Random.Range(0, Clips.Length)];
		}	
	}

	static int ExtractRandomWithNoRepetition(int min, int max, int lastIndex)
	{
		int nextOne;
		do {
			nextOne = Random.Range(min, max);
		} while(nextOne == lastIndex);

		return nextOne;
	}
}

[System.Serializable]
public class SoundEffect
{
	public AudioClip Clip;
	public float Volume = 1;
	public float Pitch = 1;
}
