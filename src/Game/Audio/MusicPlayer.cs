using DG.Tweening;
using UnityEngine;
using UnityEngine.Audio;

namespace Game.Audio
{
    /// <summary>
    /// Plays one MusicTrack on its AudioSource, honouring the track's loop range, and fades it.
    /// Fade volumes are fractions of the track's own volume.
    /// </summary>
    [RequireComponent(typeof(AudioSource))]
    public class MusicPlayer : MonoBehaviour
    {
        private AudioSource source;
        private MusicTrack track;
        private float lastTime;

        public MusicTrack Track => track;
        public bool IsPlaying => Source.isPlaying;

        AudioSource Source => source != null ? source : source = GetComponent<AudioSource>();
        float TrackVolume => track != null ? track.Volume : 1.0f;

        void Update()
        {
            if (track == null || !track.HasLoop || !Source.isPlaying) return;
            // Past LoopEnd, or wrapped by the source at the clip's end, playback goes on from
            // LoopStart.
            float time = Source.time;
            if (time >= track.LoopEnd && track.LoopEnd > track.LoopStart)
                Source.time = (float)(track.LoopStart + time - track.LoopEnd);
            else if (time < lastTime)
                Source.time = (float)track.LoopStart + time;
            lastTime = Source.time;
        }

        public void Play(MusicTrack music)
        {
            Source.DOKill();
            Source.Stop();
            track = music;
            lastTime = 0.0f;
            Source.clip = music.AudioFile;
            Source.volume = music.Volume;
            Source.loop = music.HasLoop;
            Source.Play();
        }

        public void Pause() => Source.Pause();

        public void UnPause() => Source.UnPause();

        public void Stop()
        {
            Source.DOKill();
            Source.Stop();
        }

        public void Mute()
        {
            Source.DOKill();
            Source.volume = 0.0f;
        }

        public Tween FadeTo(float volume, float time)
        {
            Source.DOKill();
            return Source.DOFade(volume * TrackVolume, time).SetEase(Ease.Linear);
        }

        public Tween FadeIn(float time) => FadeTo(1.0f, time);

        /// <summary>Fades to silence, then stops.</summary>
        public Tween FadeOut(float time, Ease ease = Ease.Linear)
        {
            return FadeTo(0.0f, time).SetEase(ease).OnComplete(Source.Stop);
        }

        public AudioMixerGroup GetAudioMixer() => Source.outputAudioMixerGroup;
    }
}
