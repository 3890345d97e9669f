/*
 * Boots the game from an InitController with one 3-second intro video, a VideoPlayer and an
 * AudioSource. It checks that the global services wake, the intro plays and the TitleScreen scene
 * loads, either after the video or at once when the primary mouse button is pressed.
 */
using Game.Achievements;
using Game.Audio;
using Game.Utilities;
using MimeDex.EventSystem;
using MimeDex.Extensions;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Video;
using Xunit;

namespace Game.Tests
{
    public class BootTests : EngineTest
    {
        /// <summary>
        /// The object is built inactive so that InitController first runs only after its videos,
        /// player and audio fields are set.
        /// </summary>
        VideoPlayer Boot()
        {
            var boot = new GameObject("InitController");
            boot.SetActive(false);
            var player = boot.AddComponent<VideoPlayer>();
            var init = boot.AddComponent<InitController>();
            var video = new VideoInfo();
            Set(video, "clip", new VideoClip { length = 3 });
            Set(init, "videos", new[] { video });
            Set(init, "player", player);
            Set(init, "audio", boot.AddComponent<AudioSource>());
            boot.SetActive(true);
            return player;
        }

        [Fact]
        public void BootStartsTheServicesPlaysTheIntroAndLoadsTheTitleScreen()
        {
            var player = Boot();
            Frames(2);

            Assert.True(player.isPlaying);
            Assert.True(GlobalBehaviour<AudioManager>.IsAwake && Global<JoypadStateManager>.IsAwake && Global<AchievementsManager>.IsAwake);
            Assert.Equal(JoypadStates.Free, Global<JoypadStateManager>.Instance.State);
            // After 152 frames (about 2.5 s) of the 3 s intro the Init scene is still active;
            // TitleScreen must follow within 2 more seconds, with AudioManager still alive.
            Frames(150);
            Assert.Equal("Init", SceneManager.GetActiveScene().name);
            Assert.True(EngineLoop.StepUntil(() => SceneManager.GetActiveScene().name == "TitleScreen", 2f));
            Assert.True(GlobalBehaviour<AudioManager>.IsAwake);
        }

        [Fact]
        public void ThePrimaryButtonSkipsTheIntro()
        {
            var player = Boot();
            // Half a second in, a one-frame press of button 0 stops the video and TitleScreen
            // loads within 0.5 s.
            Frames(30);
            EngineLoop.SetMouseButton(0, true);
            Frames(1);
            EngineLoop.SetMouseButton(0, false);

            Assert.False(player.isPlaying);
            Assert.True(EngineLoop.StepUntil(() => SceneManager.GetActiveScene().name == "TitleScreen", 0.5f));
        }
    }
}
