/*
 * Persistent audio singleton that plays the music track matching the active scene and one-shot
 * sound effects on temporary child AudioSources. Awake restores saved mixer volumes from
 * PlayerPrefs. It then picks music for the first scene and re-checks on every active-scene change.
 * Fades use DOTween with string ids, and an existing tween is killed before a new one with the
 * same id starts. currentVolume and lastTimeSamples are shared between crossfades, sound ducking
 * and Restart.
 */
using MimeDex.Extensions;
using System.Collections;
using UnityEngine;
using UnityEngine.Audio;
using DG.Tweening;
using System;
using System.Linq;
using UnityEngine.SceneManagement;
using Game.Utilities;
using Game;

[Prefab]
[RequireComponent(typeof(AudioSource))]
public class LegacyMusicManager : GlobalBehaviour<LegacyMusicManager>
{
	/// <summary>
	/// Links a scene name to its music clip and playback volume.
	/// </summary>
	[System.Serializable]
	public class Music
	{
		public string MapName;
		public AudioClip Clip;
		public float Volume = 1.0f;
	}

	[System.Serializable]
	public class SFX
	{
		public string Name;
		public AudioClip Clip;
	}

	public Music[] TrackList = new Music[0];
	public SFX[] SFXList = new SFX[0];

	public static readonly float minValue = -80.0f;
	public static readonly float maxValue = 0.0f;

	/// <summary>
	/// Default music multiplier while a sound plays with fadeOutMusic: a track at 1.0 dips to 0.2.
	/// </summary>
	private const float VOLUME_DOWN_AMOUNT = 0.2f;

	public AudioMixerGroup MusicVolumeMixer;
	public AudioMixerGroup SFXVolumeMixer;
	public AudioMixerGroup SFXMixer;

	public AudioClip MainMusic;

	private AudioSource player;
	/// <summary>
	/// Volume of the last track chosen by CrossFadeMusic; restored after ducking and on Restart.
	/// </summary>
	private float currentVolume = 1.0f;
	/// <summary>
	/// Playback position of MainMusic, saved when switching away so returning resumes where it left
	/// off.
	/// </summary>
	private int lastTimeSamples = 0;
	private AudioClip currentClip;
	private Coroutine crossfadeCoroutine;

	private void Awake()
	{
		// A second copy destroys itself before subscribing, so only the kept instance reacts to
		// scene changes.
		if (Instance != this)
		{
			Destroy(this.gameObject);
			return;
		}

		DontDestroyOnLoad(gameObject);
		player = GetComponent<AudioSource>();
		SetupVolume(MusicVolumeMixer, "MusicVolume");
		SetupVolume(SFXVolumeMixer, "SFXVolume");
		CheckMapMusic();
		SceneManager.activeSceneChanged += OnSceneLoaded;
	}

	private void OnDestroy()
	{
		SceneManager.activeSceneChanged -= OnSceneLoaded;
	}

	/// <summary>
	/// Applies the PlayerPrefs value stored under the same name as the mixer parameter, or 0 when
	/// none exists, and returns what it set.
	/// </summary>
	public float SetupVolume(AudioMixerGroup mixer, string parameterName)
	{
		if (PlayerPrefs.HasKey(parameterName))
		{
			var value = PlayerPrefs.GetFloat(parameterName);
			mixer.audioMixer.SetFloat(parameterName, value);
			return value;
		}

		mixer.audioMixer.SetFloat(parameterName, 0);
		return 0;
	}

	private void OnSceneLoaded(Scene from, Scene to)
	{
		if (Instance != this)
		{
			Destroy(this.gameObject);
			return;
		}

		CheckMapMusic();
	}

	/// <summary>
	/// Returns the clip length at once without waiting. With fadeOutMusic the sound actually starts
	/// 0.5 s later.
	/// </summary>
	public float PlaySound(AudioClip clip, Params options = null)
	{
		options = Params.Default(options, "volumeDown", VOLUME_DOWN_AMOUNT);

		if (options.Get<bool>("fadeOutMusic"))
		{
			StartCoroutine(PlaySoundFading(clip, options.Get<float>("volumeDown"), options));
		}
		else
		{
			StartCoroutine(PlaySoundRoutine(clip, options));
		}

		return clip.length;
	}

	public float PlaySound(string name, Params options = null)
	{
		// Takes the first exact name match; a missing name logs an error and returns 0.
		var sfx = System.Array.Find(SFXList, e => { return e.Name.Equals(name); });

		if (sfx == null)
		{
			Debug.LogError("Can't find sfx: " + name);
			return 0;
		}

		return PlaySound(sfx.Clip, options);
	}

	public void Stop()
	{
		if (crossfadeCoroutine != null)
		{
			StopCoroutine(crossfadeCoroutine);
		}

		player.Stop();
	}

	public void PlayMusic(string area, bool fade = false)
	{
		var track = TrackList.FirstOrDefault(e => e.MapName == area);

		if (track == null)
		{
			if (crossfadeCoroutine != null)
			{
				StopCoroutine(crossfadeCoroutine);
			}

			// With no track for the area the music fades to 0 over 1 s (or 0.1 s) and then stops
			// and clears its clip. The tween shares the fade-in id, so a later found track kills
			// it and its onKill clears the clip before the new one plays.
			player.DOFade(0, fade ? 1 : 0.1f).SetEase(Ease.Linear).SetId("fade_in_main_music").onKill += () =>
			{
				Stop();
				player.clip = null;
			};

			return;
		}

		SafelyAvoidConflicts("fade_in_main_music");
		PlayMusic(track.Clip, track.Volume);

		if (fade)
		{
			player.volume = 0;
			player.DOFade(track.Volume, 1).SetEase(Ease.Linear).SetId("fade_in_main_music");
		}
	}

	public void PlayMusic(AudioClip music, float volume = 1.0f)
	{
		// The same clip is left playing untouched, volume included.
		if (music != player.clip)
		{
			player.Stop();
			player.timeSamples = 0;
			player.volume = volume;
			player.clip = music;
			player.Play();
		}

	}

	public void FadeOut(float time, float volumeDown = 0)
	{
		SafelyAvoidConflicts("fade_out_main_music");
		// Targets a fraction of currentVolume: with 0.8 and volumeDown 0.2 the music fades to
		// 0.16; the default 0 fades to silence.
		player.DOFade(currentVolume * volumeDown, time).SetEase(Ease.Linear).SetId("fade_out_main_music");
	}

	public void FadeOutSounds(float time, float volumeDown = 0)
	{
		for (int i = 0; i < transform.childCount; i++)
		{
			// Unlike FadeOut, volumeDown here is an absolute volume for each child source.
			transform.GetChild(i).GetComponent<AudioSource>().DOFade(volumeDown, time).SetEase(Ease.Linear);
		}
	}

	public void Restart()
	{
		lastTimeSamples = 0;
		player.Stop();
		player.volume = currentVolume;
		player.timeSamples = lastTimeSamples;
		player.Play();
	}

	private void SafelyAvoidConflicts(string key)
	{
		try
		{
			DOTween.Kill(key);
		}
		catch (MissingReferenceException)
		{
			// Workaround para el bug de DoTween
			// Script reload y dotween currently_tweening = null
		}
	}

	/// <summary>
	/// Ducks the music over 0.5 s, waits for the sound plus its one-second tail, then fades back to
	/// currentVolume over 1 s.
	/// </summary>
	IEnumerator PlaySoundFading(AudioClip soundToPlay, float volumeDown, Params options = null)
	{
		FadeOut(0.5f, volumeDown);
		yield return new WaitForSeconds(0.5f);
		yield return StartCoroutine(PlaySoundRoutine(soundToPlay, options));
		SafelyAvoidConflicts("fade_in_main_music");
		player.DOFade(currentVolume, 1).SetEase(Ease.Linear).SetId("fade_in_main_music");
	}

	/// <summary>
	/// Each sound gets its own child AudioSource on SFXMixer, with volume and pitch defaulting to
	/// 1. After the clip length plus 1 s it kills tweens on every child source, not only this one,
	/// then destroys its object.
	/// </summary>
	IEnumerator PlaySoundRoutine(AudioClip soundToPlay, Params options = null)
	{
		options = Params.Default(options, "volume", 1f, "pitch", 1f);
		var newGameObject = new GameObject();
		newGameObject.transform.parent = transform;
		var newAudioSource = newGameObject.AddComponent<AudioSource>();
		newAudioSource.outputAudioMixerGroup = SFXMixer;
		newAudioSource.clip = soundToPlay;
		newAudioSource.volume = options.Get<float>("volume");
		newAudioSource.pitch = options.Get<float>("pitch");
		newAudioSource.Play();

		yield return new WaitForSeconds(soundToPlay.length + 1);

		for (int i = 0; i < transform.childCount; i++)
		{
			DOTween.Kill(transform.GetChild(i).GetComponent<AudioSource>());
		}

		Destroy(newGameObject);
	}

	/// <summary>
	/// Does nothing when the option is off or no track matches the scene, so the current music
	/// keeps playing.
	/// </summary>
	private void CheckMapMusic()
	{
		if (!GameOptions.StartSongsOnMapChange)
		{
			return;
		}

		foreach (var song in TrackList)
		{
			if (SceneManager.GetActiveScene().name == song.MapName)
			{
				crossfadeCoroutine = StartCoroutine(CrossFadeMusic(song.Clip, song.Volume));
				return;
			}
		}
	}

	/// <summary>
	/// The same clip is resumed if stopped and eased to the new volume. Otherwise the old clip
	/// fades out over 1 s and is swapped. MainMusic resumes at its saved position from silence.
	/// Other tracks restart at half volume, e.g. 0.3 rising to 0.6.
	/// </summary>
	private IEnumerator CrossFadeMusic(AudioClip clip, float volume)
	{
		currentClip = clip;
		currentVolume = volume;

		if (clip == player.clip)
		{
			// In case it is stopped
			if (!player.isPlaying)
			{
				player.Play();
			}

			if (volume != player.volume)
			{
				player.DOFade(volume, 1).SetEase(Ease.Linear);
			}

			yield break;
		}

		if (player.clip == MainMusic)
		{
			lastTimeSamples = player.timeSamples;
		}

		var tweener = player.DOFade(0, 1).SetEase(Ease.Linear);
		yield return tweener.WaitForCompletion();
		player.Stop();
		player.clip = clip;

		if (clip == MainMusic)
		{
			player.volume = 0;
			player.timeSamples = lastTimeSamples;
			player.Play();
			player.DOFade(volume, 1).SetEase(Ease.Linear);
		}
		else
		{
			player.timeSamples = 0;
			player.volume = volume * 0.5f;
			player.DOFade(volume, 1).SetEase(Ease.Linear);
			player.Play();
		}
	}
}
