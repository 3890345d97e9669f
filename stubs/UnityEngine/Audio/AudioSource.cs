// Stand-in for UnityEngine's AudioClip, AudioSource and AudioListener (engine, not rebuilt): nothing is heard; a source reports playing
// for its clip's length, counting real time × pitch each frame, and keeps the one-shots it played.
using System;
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
    public partial class AudioClip
    {
        /// <summary>Length in seconds (the host or a test sets it; no audio data is loaded).</summary>
        public float length { get; set; }

        public int frequency { get; set; } = 44100;
    }

    public partial class AudioSource
    {
        [NonSerialized] bool playing;
        [NonSerialized] bool paused;
        [NonSerialized] float position;
        [NonSerialized] float delay;
        [NonSerialized] List<float> oneShotsLeft = new List<float>();
        [NonSerialized] List<AudioClip> oneShots = new List<AudioClip>();
        float m_Volume = 1f;

        public AudioClip clip { get; set; }

        public float volume
        {
            get => m_Volume;
            set => m_Volume = Mathf.Clamp01(value);
        }

        public float pitch { get; set; } = 1f;

        public bool loop { get; set; }

        public bool playOnAwake { get; set; } = true;

        public AudioMixerGroup outputAudioMixerGroup { get; set; }

        /// <summary>The stand-in's record of the clips PlayOneShot played, oldest first.</summary>
        public IReadOnlyList<AudioClip> playedOneShots => oneShots;

        public bool isPlaying => (playing && !paused) || oneShotsLeft.Count > 0;

        public float time
        {
            get => position;
            set => position = Mathf.Clamp(value, 0f, clip != null ? clip.length : 0f);
        }

        public int timeSamples
        {
            get => clip != null ? (int)(position * clip.frequency) : 0;
            set => time = clip != null ? (float)value / clip.frequency : 0f;
        }

        /// <summary>Plays the clip from the current time (from the start if it was already playing).</summary>
        public void Play()
        {
            if (clip == null)
            {
                return;
            }
            if (playing)
            {
                position = 0;
            }
            playing = true;
            paused = false;
            delay = 0;
        }

        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null)
            {
                return;
            }
            oneShots.Add(clip);
            oneShotsLeft.Add(clip.length);
        }

        public void Stop()
        {
            playing = false;
            paused = false;
            position = 0;
            oneShotsLeft.Clear();
        }

        public void Pause() => paused = playing;

        public void UnPause() => paused = false;

        internal override void EngineUpdate()
        {
            if (AudioListener.pause)
            {
                return;
            }
            float dt = Time.unscaledDeltaTime * Mathf.Abs(pitch);
            for (int i = oneShotsLeft.Count - 1; i >= 0; i--)
            {
                if ((oneShotsLeft[i] -= dt) <= 0)
                {
                    oneShotsLeft.RemoveAt(i);
                }
            }
            if (!playing || paused)
            {
                return;
            }
            if (delay > 0)
            {
                delay -= Time.unscaledDeltaTime;
                return;
            }
            float length = clip != null ? clip.length : 0f;
            position += dt;
            if (position >= length)
            {
                if (loop)
                {
                    position = length > 0 ? position % length : 0f;
                }
                else
                {
                    playing = false;
                    position = 0;
                }
            }
        }

        internal override void OnEngineEnable()
        {
            if (playOnAwake)
            {
                Play();
            }
        }

        internal override void OnEngineDisable() => Stop();
    }

    /// <summary>The ears of the scene: the global volume and pause.</summary>
    public class AudioListener : Behaviour
    {
        public static bool pause { get; set; }
    }
}
