/*
 * Runs the boot sequence as the Start coroutine. It initializes global services, waits for the
 * BeforeInit sequence, plays each configured video in order, and then loads the first scene. Each
 * video is prepared and played, then held until it ends or the primary button is pressed, with a
 * short pause between videos. VideoInfo pairs a clip with the volume applied to the audio source
 * during playback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using Game.UI.Options;
using Game.Effects.PostProcessing;
using UnityEngine.Video;
using UnityEngine.SceneManagement;
using MimeDex.EventSystem;
using Game.Audio;
using MimeDex.Extensions;
using UnityEngine;

namespace Game.Utilities
{
    [System.Serializable]
    public class VideoInfo
    {
        [Required, SerializeField] protected VideoClip clip;
        public VideoClip Clip => clip;
        [Required, SerializeField] protected float volume = 1.0f;
        public float Volume => volume;
    }

    public class InitController : MonoBehaviour
    {
        [SerializeField] protected VideoInfo[] videos;
        [Space, SerializeField] protected UnityEventSequence BeforeInit;

        [Header("References")]
        [Required, SerializeField] protected VideoPlayer player;
        [Required, SerializeField] protected AudioSource audio;

        [SceneList]
        [SerializeField] protected string FirstSceneName = "TitleScreen";

        IEnumerator Start()
        {
            // Runs synchronously before anything else, with the save service set up first.
            GameInitialization();

            yield return StartCoroutine(BeforeInit.Invoke());

            foreach (var videoInfo in videos)
            {
                player.clip = videoInfo.Clip;
                audio.volume = videoInfo.Volume;
                player.Prepare();
                yield return new WaitUntil(() => player.isPrepared);
                player.Play();
                // Without waiting for playback to start, the next WaitWhile would see isPlaying as
                // false and end at once, skipping the video.
                yield return new WaitUntil(() => player.isPlaying);
                // Pressing the primary button during a video skips it.
                yield return new WaitWhile(() => player.isPlaying && !IControl.GetPrimaryButtonDown());
                player.Stop();
                player.clip = null;
                yield return new WaitForSeconds(0.2f);
            }
            // Yields one frame before the scene load starts.
            yield return 0;
            yield return SceneManager.LoadSceneAsync(FirstSceneName);
        }

        void GameInitialization()
        {
            MimeDex.EventSystem.SaveService.Init();
            GlobalBehaviour<Game.UI.CursorHelper>.Instance.Show();
            // Started as its own coroutine and not awaited, so it may still be running when the
            // videos begin.
            StartCoroutine(GlobalBehaviour<BackgroundBlurEffect>.Instance.Init());
            GlobalBehaviour<AudioManager>.Instance.Init();
            VSyncSwitcher.Setup();
            Global<JoypadStateManager>.Instance.Init();
            Global<Game.Achievements.AchievementsManager>.Instance.Init();
        }
    }
}
