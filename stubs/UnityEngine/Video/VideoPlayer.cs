// Stand-in for UnityEngine.Video (engine, not rebuilt): nothing is decoded or drawn; a player is prepared one frame after Prepare,
// plays for its clip's length counting real time × playbackSpeed each frame, and raises its events at those moments.
using System;

namespace UnityEngine.Video
{
    /// <summary>Where a player takes its video from.</summary>
    public enum VideoSource
    {
        VideoClip,
        Url
    }

    /// <summary>A video asset: its length (set by the host or a test) and frame rate.</summary>
    public class VideoClip : Object
    {
        public double length { get; set; }
    }

    /// <summary>Plays a video clip or URL.</summary>
    public class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);

        [NonSerialized] bool prepared;
        [NonSerialized] bool preparing;
        [NonSerialized] bool playing;
        [NonSerialized] bool playWhenPrepared;
        [NonSerialized] int prepareFrame;
        [NonSerialized] double position;
        VideoClip m_Clip;
        AudioSource[] targetAudioSources = new AudioSource[1];

        public event EventHandler prepareCompleted;

        public event EventHandler started;

        public event EventHandler loopPointReached;

        /// <summary>The clip; changing it stops the player.</summary>
        public VideoClip clip
        {
            get => m_Clip;
            set
            {
                if (m_Clip != value)
                {
                    Stop();
                }
                m_Clip = value;
            }
        }

        public string url { get; set; }

        public VideoSource source { get; set; }

        public bool playOnAwake { get; set; } = true;

        public bool isLooping { get; set; }

        public float playbackSpeed { get; set; } = 1f;

        public bool isPrepared => prepared;

        public bool isPlaying => playing;

        /// <summary>
        /// A URL source always gives 0 here, so time is clamped to 0 and a non-looping URL player
        /// ends on its first played frame; Unity reports the length of the prepared URL video.
        /// </summary>
        public double length => source == VideoSource.VideoClip && m_Clip != null ? m_Clip.length : 0;

        public double time
        {
            get => position;
            set => position = Math.Max(0, Math.Min(value, length));
        }

        public void SetTargetAudioSource(ushort trackIndex, AudioSource source)
        {
            if (trackIndex >= targetAudioSources.Length)
            {
                Array.Resize(ref targetAudioSources, trackIndex + 1);
            }
            targetAudioSources[trackIndex] = source;
        }

        public AudioSource GetTargetAudioSource(ushort trackIndex) => trackIndex < targetAudioSources.Length ? targetAudioSources[trackIndex] : null;

        /// <summary>Starts preparing; isPrepared turns true on the next frame.</summary>
        public void Prepare()
        {
            if (prepared || preparing)
            {
                return;
            }
            preparing = true;
            prepareFrame = Time.frameCount;
        }

        /// <summary>Plays now when prepared, else once preparation ends.</summary>
        public void Play()
        {
            if (!prepared)
            {
                playWhenPrepared = true;
                Prepare();
                return;
            }
            if (!playing)
            {
                playing = true;
                started?.Invoke(this);
            }
        }

        public void Pause()
        {
            playing = false;
            playWhenPrepared = false;
        }

        public void Stop()
        {
            playing = false;
            prepared = false;
            preparing = false;
            playWhenPrepared = false;
            position = 0;
        }

        internal override void EngineUpdate()
        {
            if (preparing)
            {
                if (Time.frameCount > prepareFrame)
                {
                    preparing = false;
                    prepared = true;
                    prepareCompleted?.Invoke(this);
                    if (playWhenPrepared)
                    {
                        playWhenPrepared = false;
                        Play();
                    }
                }
                return;
            }
            if (!playing)
            {
                return;
            }
            position += Time.unscaledDeltaTime * playbackSpeed;
            if (position >= length)
            {
                if (isLooping)
                {
                    position = length > 0 ? position % length : 0;
                }
                else
                {
                    position = length;
                    playing = false;
                }
                loopPointReached?.Invoke(this);
            }
        }

        internal override void OnEngineEnable()
        {
            if (playOnAwake && (m_Clip != null || !string.IsNullOrEmpty(url)))
            {
                Play();
            }
        }

        internal override void OnEngineDisable() => Stop();
    }
}
