/*
 * Plays one-shot sound effects through a reusable pool of child AudioSources that route to an SFX
 * mixer group. It also controls that group's volume through a mixer parameter in decibels. Play
 * takes a pooled or new source and sets its clip, volume and pitch. A coroutine then waits out the
 * delay, plays the clip, waits the clip length plus one second, and queues the source again.
 * Channel fades tween the Volume property, and the active fade is stored so a scene change can
 * kill it and restore full volume.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using MimeDex.EventSystem;
using Game.UI.Utils;

namespace Game.Audio
{
    public class SFXPlayer : MonoBehaviour
    {
        [SerializeField] protected AudioMixerGroup sfxMixer;
        [SerializeField] protected string parameterName = "SFXGroupVolume";
        const float MIN_DECIBEL = -80.0f;
        /// <summary>
        /// 20 × log10(0.0001) is exactly −80, so this floor and MIN_DECIBEL map to each other.
        /// </summary>
        const float MIN_VOLUME = 0.0001f;
        /// <summary>
        /// Idle sources only; a source comes back here when its PlayRoutine finishes, and the pool
        /// never shrinks.
        /// </summary>
        private readonly Queue<AudioSource> sources = new Queue<AudioSource>();

        DG.Tweening.Core.TweenerCore<float, float, DG.Tweening.Plugins.Options.FloatOptions> currentTween;
        public float Volume
        {
            get
            {
                // GetFloat returns false when the parameter is not exposed on the mixer, and the
                // getter then reports 0.
                if (sfxMixer.audioMixer.GetFloat(parameterName, out var volume))
                {
                    if (volume <= MIN_DECIBEL) return MIN_VOLUME;
                    // Decibels back to linear gain, for example −6 dB gives 10^(−0.3) ≈ 0.5.
                    return Mathf.Pow(10, volume / 20);
                }
                return 0.0f;
            }

            set
            {
                // Zero or negative input is raised to 0.0001 and so gives −80 dB; 0.5 gives about
                // −6.02 dB. Values above 1 give positive decibels and are not clamped.
                float volume = Mathf.Max(MIN_VOLUME, value);
                float decibel = Mathf.Max(20.0f * Mathf.Log10(volume), MIN_DECIBEL);
                sfxMixer.audioMixer.SetFloat(parameterName, decibel);
            }
        }
        void OnEnable()
        {
            SceneManager.activeSceneChanged += OnSceneChanged;
        }
        void OnDisable()
        {
            SceneManager.activeSceneChanged -= OnSceneChanged;
        }
        void OnSceneChanged(Scene arg0, Scene arg1)
        {
            // Without killing the tween it would keep writing Volume and undo the reset to 1 in
            // the new scene.
            if (currentTween != null && currentTween.IsActive())
            {
                currentTween.Kill();
                currentTween = null;
            }
            Volume = 1.0f;
        }
        public SFX Play(AudioClip clip, Params options = null)
        {
            // Adds any missing keys with the defaults shown: full volume, normal pitch, no delay.
            options = Params.Default(options, "volume", 1.0f, "pitch", 1.0f, "delay", 0.0f);

            var sfx = new SFX
            {
                Clip = clip,
                Source = GetAudio(clip, options.Get<float>("volume"), options.Get<float>("pitch"))
            };
            StartCoroutine(PlayRoutine(sfx, options.Get<float>("delay")));

            return sfx;
        }

        public AudioMixerGroup GetAudioMixer()
        {
            return sfxMixer;
        }

        IEnumerator PlayRoutine(SFX sfx, float delay = 0.0f)
        {
            if (delay > 0.0f) yield return new WaitForSeconds(delay);
            sfx.Source.Play();
            // Uses scaled time, so with a time scale of 0 the source stays held until time
            // resumes.
            yield return new WaitForSeconds(sfx.Clip.length + 1f);
            FreeAudio(sfx.Source);
            // Callers holding the returned SFX see a null Source once it has been returned to the
            // pool.
            sfx.Source = null;
        }

        AudioSource GetAudio(AudioClip clip, float volume, float pitch)
        {
            var audio = GetOrCreateAudio();
            audio.clip = clip;
            audio.volume = volume;
            audio.pitch = pitch;
            return audio;
        }

        AudioSource GetOrCreateAudio()
        {
            if (sources.Count > 0) return sources.Dequeue();
            var go = new GameObject();
            // Parenting under this object is what lets FadeOut find every source as a child.
            go.transform.parent = transform;
            var source = go.AddComponent<AudioSource>();
            source.outputAudioMixerGroup = sfxMixer;
            return source;
        }

        void FreeAudio(AudioSource source)
        {
            // Kills tweens on the source or its GameObject, such as a FadeOut fade, without
            // jumping them to their end value; GetAudio later resets the volume on reuse.
            DOTween.Kill(source, false);
            DOTween.Kill(source.gameObject, false);
            source.Stop();
            source.clip = null;

            sources.Enqueue(source);
        }

        public void FadeOut(float time, Ease ease = Ease.Linear)
        {
            for (int i = 0; i < transform.childCount; i++)
            {
                // Fades every child source, idle pooled ones included, and expects each child to
                // carry an AudioSource.
                var source = transform.GetChild(i).GetComponent<AudioSource>();
                source.DOFade(0.0f, time).SetEase(ease);
            }
        }

        public void FadeOutChannel(float time, Ease ease = Ease.Linear)
        {
            // Fades to the −80 dB floor and replaces the stored tween, which a scene change will
            // kill.
            currentTween = DOTween.To(() => Volume, (value) => Volume = value, MIN_VOLUME, time).SetEase(ease);
        }

        public void FadeInChannel(float time, Ease ease = Ease.Linear)
        {
            currentTween = DOTween.To(() => Volume, (value) => Volume = value, 1.0f, time).SetEase(ease);
        }
    }
}
