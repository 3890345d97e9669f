/*
 * Exercises the audio layer by building objects directly, setting their private serialized fields
 * by name with Set, stepping the engine with Frames and asserting on sources, mixers and
 * materials. The cases cover volume options kept in PlayerPrefs and written to mixer parameters,
 * and music tracks that jump back to their loop start. They also cover sound components that play
 * through the shared AudioManager or their own AudioSource, delayed sounds, SFX channel fades, and
 * a shader option applied once a game-variable condition holds. The timing in the assertions works
 * out at 60 frames per second.
 */
using System.Linq;
using Game.Audio;
using Game.Effects;
using Game.Effects.PostProcessing;
using Game.UI.Options;
using Game.Utilities;
using MimeDex.EventSystem;
using MimeDex.Extensions;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>Volume options, music, sounds and the menus' background blur.</summary>
    public class AudioTests : EngineTest
    {
        /// <summary>
        /// The singleton AudioManager; the helpers below search its child sources and mixer groups.
        /// </summary>
        static AudioManager Audio => GlobalBehaviour<AudioManager>.Instance;

        /// <summary>
        /// Name and length are all a source needs here to time playback and loop points.
        /// </summary>
        static AudioClip Clip(string name, float length) => new AudioClip { name = name, length = length };

        /// <summary>
        /// Fills the MusicTrack's private fields by name; an end of 0 is what the second loop case
        /// uses to mean the end of the clip.
        /// </summary>
        static MusicTrack Track(AudioClip clip, float volume, bool loop = false, double start = 0, double end = 0)
        {
            var track = ScriptableObject.CreateInstance<MusicTrack>();
            Set(track, "audioFile", clip);
            Set(track, "volume", volume);
            Set(track, "hasLoop", loop);
            Set(track, "loopStart", start);
            Set(track, "loopEnd", end);
            return track;
        }

        /// <summary>
        /// The bool from GetFloat is dropped, so a parameter the mixer does not expose reads as 0.
        /// </summary>
        static float Level(AudioMixerGroup group, string parameter)
        {
            group.audioMixer.GetFloat(parameter, out var value);
            return value;
        }

        /// <summary>
        /// Returns null unless some AudioManager child is playing this exact clip and is routed to
        /// the SFX group, so NotNull proves both the playback and the routing.
        /// </summary>
        static AudioSource PlayingSFX(AudioClip clip)
            => Audio.GetComponentsInChildren<AudioSource>().FirstOrDefault(s => s.clip == clip && s.isPlaying && s.outputAudioMixerGroup == Audio.GetSFXAudioMixer());

        [Fact]
        public void TheVolumeOptionSetsTheMixerAndKeepsTheValue()
        {
            // The stored value is in decibels and the slider shows exp(dB/10), so -10 maps to e^-1
            // ≈ 0.3679; a slider at 0.5 gives 10·ln 0.5 ≈ -6.93 dB.
            PlayerPrefs.SetFloat("MusicVolume", -10f);
            Audio.Init();
            var go = new GameObject("Music slider");
            var slider = go.AddComponent<Slider>();
            var setter = go.AddComponent<VolumeSetter>();
            setter.mixer = Audio.GetMusicAudioMixer();
            setter.ParameterName = "MusicVolume";
            slider.onValueChanged.AddListener(setter.SetVolume);
            // One frame lets the components start and load the stored volume into the slider
            // before anything is read.
            Frames(1);

            Assert.Equal(Mathf.Exp(-1f), slider.value, 4);
            Assert.Equal(-10f, Level(Audio.GetMusicAudioMixer(), "MusicVolume"), 3);

            slider.value = 0.5f;
            Assert.Equal(10f * Mathf.Log(0.5f), Level(Audio.GetMusicAudioMixer(), "MusicVolume"), 3);

            // Resetting the engine and initialising again only keeps -6.93 if the slider change
            // was saved; SFXVolume was never stored and reads 0.
            EngineLoop.Reset();
            Audio.Init();
            Assert.Equal(10f * Mathf.Log(0.5f), Level(Audio.GetMusicAudioMixer(), "MusicVolume"), 3);
            Assert.Equal(0f, Level(Audio.GetSFXAudioMixer(), "SFXVolume"));
        }

        [Fact]
        public void ALoopingTrackGoesBackToItsLoopStart()
        {
            var player = new GameObject("Player").AddComponent<MusicPlayer>();
            // A 10 s clip looping from 2 s to 5 s plays to 5, jumps back to 2 and plays one more
            // second, so after 6 s (360 frames) time is 3.
            player.Play(Track(Clip("theme", 10f), 1f, true, 2.0, 5.0));
            Frames(6 * 60);
            Assert.Equal(3f, player.GetComponent<AudioSource>().time, 1);

            // With loopEnd 0 the 4 s clip runs to its end, jumps back to 1 and plays one more
            // second, so after 5 s time is 2 and it is still playing.
            player.Play(Track(Clip("credits", 4f), 1f, true, 1.0, 0.0));
            Frames(5 * 60);
            Assert.Equal(2f, player.GetComponent<AudioSource>().time, 1);
            Assert.True(player.IsPlaying);
        }

        [Fact]
        public void SoundComponentsPlayTheirClips()
        {
            var scroll = Clip("scroll", 1f);
            var ui = new GameObject("List").AddComponent<UIScrollSound>();
            ui.Clip = scroll;
            // No event data is needed for the scroll sound.
            ui.OnScroll(null);
            Frames(1);
            Assert.NotNull(PlayingSFX(scroll));

            var roar = Clip("roar", 1f);
            var growl = Clip("growl", 1f);
            var monster = new GameObject("Monster");
            var own = monster.AddComponent<AudioSource>();
            var events = monster.AddComponent<AnimatorSoundEvents>();
            var infos = new[] { new AudioInfo(), new AudioInfo() };
            Set(infos[0], "clip", roar);
            Set(infos[0], "volume", 0.4f);
            Set(infos[1], "clip", growl);
            Set(events, "clips", infos);
            // No audioSource is set yet, so the first sound goes through AudioManager's SFX group,
            // taking its volume of 0.4 from the AudioInfo.
            events.PlayFirstSound();
            Frames(1);
            Assert.Equal(0.4f, PlayingSFX(roar).volume, 3);
            Set(events, "audioSource", own);
            // Once audioSource is set, the second sound is recorded as a one-shot on the monster's
            // own source, with no frame in between.
            events.PlaySecondSound();
            Assert.Equal(new[] { growl }, own.playedOneShots);

            var step = Clip("step", 0.2f);
            var lucy = new GameObject("Lucy");
            var feet = lucy.AddComponent<FootstepsHandler>();
            Set(feet, "DefaultAudios", new[] { step });
            var sounds = lucy.AddComponent<SoundPlayer>();
            Set(sounds, "Sounds", new AudioClipDictionary { ["jump"] = roar });
            Set(sounds, "Volumes", new AudioClipVolumeDictionary { ["jump"] = 0.3f });
            var random = lucy.AddComponent<RandomSound>();
            random.RandomClip = new RandomSoundObject { Clips = new[] { growl } };
            // Ten frames let the three components start up on the shared source before they are
            // used.
            Frames(10);
            feet.Footstep();
            // Only one step ends up recorded: this back-to-back second footstep and the muted one
            // that follows both add nothing.
            feet.Footstep();
            FootstepsHandler.Muted = true;
            Frames(10);
            feet.Footstep();
            FootstepsHandler.Muted = false;
            sounds.PlaySound("jump");
            random.Play();
            var source = lucy.GetComponent<AudioSource>();
            // One-shots come from the footstep and from the "jump" entry; RandomSound instead sets
            // the source's clip and plays it, and the volume is the jump's 0.3.
            Assert.Equal(new[] { step, roar }, source.playedOneShots);
            Assert.Equal(0.3f, source.volume, 3);
            Assert.Same(growl, source.clip);
            Assert.True(source.isPlaying);
        }

        [Fact]
        public void ASoundWaitsForItsDelayAndTheChannelFades()
        {
            var bell = Clip("bell", 0.5f);
            // A 0.5 s delay is 30 frames, so the sound has not started after 1 frame but plays
            // with pitch 1.5 after 32.
            var sfx = Audio.PlaySound(bell, Params.Put("delay", 0.5f, "pitch", 1.5f));
            Frames(1);
            Assert.False(sfx.Source.isPlaying);
            Frames(31);
            Assert.True(sfx.Source.isPlaying);
            Assert.Equal(1.5f, sfx.Source.pitch);
            // The 0.5 s clip at pitch 1.5 lasts about 0.33 s; after 95 more frames its Source
            // reads as null.
            Frames(95);
            Assert.Null(sfx.Source);

            Audio.FadeOutSoundsChannel(0.5f);
            // Forty frames cover the 0.5 s (30-frame) fade, which leaves the group at -80 dB;
            // fading in brings it back to 0.
            Frames(40);
            Assert.Equal(-80f, Level(Audio.GetSFXAudioMixer(), "SFXGroupVolume"), 1);
            Audio.FadeInSoundsChannel(0.5f);
            Frames(40);
            Assert.Equal(0f, Level(Audio.GetSFXAudioMixer(), "SFXGroupVolume"), 3);
        }

        [Fact]
        public void AShaderOptionAppliesOnceItsConditionHolds()
        {
            var go = new GameObject("Window");
            // The object stays inactive until its options are set, so its components first run
            // when it is activated below.
            go.SetActive(false);
            var renderer = go.AddComponent<SpriteRenderer>();
            var conditional = go.AddComponent<ConditionalShaderOptions>();
            var option = new ConditionalShaderOption();
            Set(option, "condition", "V[3]==1");
            Set(option, "option", new ShaderOption { Name = "_Glow", Value = new NumericType { Type = SupportedTypes.Float, FloatValue = 0.8f } });
            Set(conditional, "options", new[] { option });
            go.SetActive(true);
            // V[3]==1 does not hold yet, so _Glow keeps its default 0.
            Assert.Equal(0f, renderer.material.GetFloat("_Glow"));

            ConditionParser.Parse("V[3]=1").Evaluate();
            // The assertion follows with no frame stepped, so setting V[3] alone is not what
            // applies the option; the change to the Normal state is what applies it.
            GameStateHandler.Instance.State = GAMESTATES.Normal;
            Assert.Equal(0.8f, renderer.material.GetFloat("_Glow"));
        }
    }
}
