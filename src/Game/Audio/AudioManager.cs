using MimeDex.Extensions;
using UnityEngine;
using UnityEngine.Audio;

namespace Game.Audio
{
    /// <summary>
    /// The game's sound: music on two MusicPlayers (so one can fade out while the other fades in)
    /// and one-shot sounds on the SFXPlayer, each routed to its group of the mixer.
    /// </summary>
    public class AudioManager : GlobalBehaviour<AudioManager>
    {
        const string MUSIC_VOLUME = "MusicVolume";
        const string SFX_VOLUME = "SFXVolume";
        const string SFX_CHANNEL_VOLUME = "SFXGroupVolume";

        [SerializeField] protected AudioMixerGroup musicMixer;
        [SerializeField] protected AudioMixerGroup sfxMixer;
        [SerializeField] protected SFXPlayer sfxPlayer;
        [SerializeField] protected MusicPlayer[] players;
        [SerializeField] protected float crossfadeTime = 1.0f;

        private int current;

        public MusicPlayer CurrentPlayer => players[current];

        /// <summary>
        /// The mixer, the SFX player and the music players a prefab would hold are made here when
        /// missing.
        /// </summary>
        void Awake()
        {
            DontDestroyOnLoad(gameObject);
            if (musicMixer == null || sfxMixer == null)
            {
                var mixer = new AudioMixer { name = "AudioMixer" };
                mixer.SetFloat(SFX_CHANNEL_VOLUME, 0.0f);
                musicMixer = new AudioMixerGroup { name = "Music", audioMixer = mixer };
                sfxMixer = new AudioMixerGroup { name = "SFX", audioMixer = mixer };
            }
            if (sfxPlayer == null)
            {
                var channel = new GameObject("SFX").AddComponent<RoutedSFXPlayer>();
                channel.transform.parent = transform;
                channel.Route(sfxMixer);
                sfxPlayer = channel;
            }
            if (players == null || players.Length < 2)
            {
                players = new[] { CreatePlayer("Music A"), CreatePlayer("Music B") };
            }
        }

        MusicPlayer CreatePlayer(string playerName)
        {
            var go = new GameObject(playerName);
            go.transform.parent = transform;
            var source = go.AddComponent<AudioSource>();
            source.playOnAwake = false;
            source.outputAudioMixerGroup = musicMixer;
            return go.AddComponent<MusicPlayer>();
        }

        /// <summary>Applies the volumes kept in the settings to the mixer.</summary>
        public void Init()
        {
            LoadVolumeFromSettings(musicMixer, MUSIC_VOLUME);
            LoadVolumeFromSettings(sfxMixer, SFX_VOLUME);
        }

        /// <summary>
        /// Sets the mixer parameter to the decibels stored under the same name (0 dB when none is
        /// stored) and returns them.
        /// </summary>
        public float LoadVolumeFromSettings(AudioMixerGroup mixer, string parameterName)
        {
            float volume = PlayerPrefs.GetFloat(parameterName, 0.0f);
            mixer.audioMixer.SetFloat(parameterName, volume);
            return volume;
        }

        public SFX PlaySound(AudioClip clip, Params options = null) => sfxPlayer.Play(clip, options);

        /// <summary>The track keeps playing if it already is; null stops the music.</summary>
        public void PlayMusic(MusicTrack track)
        {
            if (track == null)
            {
                StopMusic();
                return;
            }
            if (CurrentPlayer.Track == track && CurrentPlayer.IsPlaying) return;
            players[1 - current].Stop();
            CurrentPlayer.Play(track);
        }

        /// <summary>
        /// The current track fades out while the new one fades in on the other player; null only
        /// fades out.
        /// </summary>
        public void PlayMusicWithCrossfade(MusicTrack track)
        {
            if (track != null && CurrentPlayer.Track == track && CurrentPlayer.IsPlaying)
            {
                CurrentPlayer.FadeIn(crossfadeTime);
                return;
            }
            CurrentPlayer.FadeOut(crossfadeTime);
            if (track == null) return;
            current = 1 - current;
            CurrentPlayer.Play(track);
            CurrentPlayer.Mute();
            CurrentPlayer.FadeIn(crossfadeTime);
        }

        public void FadeOutMusic(float time) => CurrentPlayer.FadeOut(time);

        public void StopMusic()
        {
            foreach (var player in players) player.Stop();
        }

        public void FadeOutSounds(float time) => sfxPlayer.FadeOut(time);

        public void FadeOutSoundsChannel(float time) => sfxPlayer.FadeOutChannel(time);

        public void FadeInSoundsChannel(float time) => sfxPlayer.FadeInChannel(time);

        public AudioMixerGroup GetMusicAudioMixer() => musicMixer;

        public AudioMixerGroup GetSFXAudioMixer() => sfxMixer;

        /// <summary>Stops the music and its fades; with sounds, every playing sound too.</summary>
        public void Kill(bool sounds = true)
        {
            StopMusic();
            if (!sounds) return;
            foreach (var source in sfxPlayer.GetComponentsInChildren<AudioSource>()) source.Stop();
        }

        /// <summary>The SFXPlayer routed to a group given in code rather than in a prefab.</summary>
        class RoutedSFXPlayer : SFXPlayer
        {
            public void Route(AudioMixerGroup group) => sfxMixer = group;
        }
    }
}
