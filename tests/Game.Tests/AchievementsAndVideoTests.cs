/*
 * Runs the game's achievement, cutscene, timeline-video and banner components inside a map scene,
 * then steps the engine loop and checks script conditions through Holds, SteamUserStats and the
 * banner stub's records. The two achievement tests create a SteamAchievementsManager first. They
 * unlock from a script page or from condition strings, then check the A[...] conditions alongside
 * the Steam flag, across an EngineLoop.Reset and a manager Reset. The two cutscene tests share
 * Cutscene, which builds the prefab and its configuration, starts it from a script call and
 * returns the running controller. The last two tests build a one-clip timeline and a two-slot
 * banner row and check their timing and layout.
 */
using System.Linq;
using Game.Achievements;
using Game.Audio;
using Game.Utilities;
using Game.Video;
using I2.Loc;
using MimeDex.EventSystem;
using MimeDex.Extensions;
using Steamworks;
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;
using Zallelia.Dbtool.Client;

namespace Game.Tests
{
    /// <summary>Achievements kept on disk and on Steam, the cutscene videos, the timeline's video track and the banners.</summary>
    public class AchievementsAndVideoTests : MapSceneTest
    {
        /// <summary>
        /// A failed lookup counts the same as an achievement that is not unlocked: the result is
        /// true only when the call succeeds and reports it achieved.
        /// </summary>
        static bool OnSteam(string name) => SteamUserStats.GetAchievement(name, out var achieved) && achieved;

        static AudioClip Clip(string name, float length) => new AudioClip { name = name, length = length };

        /// <summary>
        /// Matches sources by clip reference, not by name, so only the exact clip instance made by
        /// Clip is found.
        /// </summary>
        static bool Playing(AudioClip clip)
            => GlobalBehaviour<AudioManager>.Instance.GetComponentsInChildren<AudioSource>().Any(s => s.clip == clip && s.isPlaying);

        /// <summary>
        /// Applies the pairs in order through Set and returns the same target, so calls can nest,
        /// as in Cutscene. A repeated field keeps its last value.
        /// </summary>
        static T With<T>(T target, params (string field, object value)[] fields)
        {
            foreach (var (field, value) in fields)
            {
                Set(target, field, value);
            }
            return target;
        }

        [Fact]
        public void AnAchievementUnlockedByAScriptIsReadByConditionsStoredOnSteamAndKeptAfterARestart()
        {
            new GameObject("Steam").AddComponent<SteamAchievementsManager>();
            var mapEvent = XmlScriptTests.MapEvent("<page><achievement>ENDING_2</achievement><eval>V[54]=1</eval></page>");
            Frames(2);

            mapEvent.Run();
            Frames(2);
            // The one page unlocked ENDING_2 and set V[54]. Achievement 1 must still be clear, so
            // the unlock touches only ID 2.
            Assert.True(Holds("V[54]==1 && A[2]==1 && A[1]==0"));
            Assert.True(OnSteam("ENDING_2"));

            // Once the reset has run, Steam no longer reports the flag. The test then expects a
            // new manager to push the kept unlock back to Steam.
            EngineLoop.Reset();
            Assert.False(OnSteam("ENDING_2"));
            new GameObject("Steam").AddComponent<SteamAchievementsManager>();
            Frames(2);
            Assert.True(Global<AchievementsManager>.Instance.Has(2));
            Assert.True(OnSteam("ENDING_2"));
        }

        [Fact]
        public void AnEndingCollectibleUnlocksItsAchievementOnceAndAResetClearsSteam()
        {
            new GameObject("Steam").AddComponent<SteamAchievementsManager>();
            var unlocked = new System.Collections.Generic.List<int>();
            var subscription = GameEventBus.Subscribe(GameEventBus.EventNames.Achievement);
            // Records the ID carried by each Achievement event, so duplicate unlocks would show up
            // as repeated entries.
            subscription.On(p => unlocked.Add(p.Get<int>("ID")));
            Frames(2);

            ConditionParser.Parse("C[23]=1;C[5]=1").Evaluate();
            Assert.True(Holds("A[3]==1"));
            // Clearing C[23] and setting it again must not raise a second event. The list must
            // stay exactly { 3 }.
            ConditionParser.Parse("C[23]=0;C[23]=1").Evaluate();
            subscription.Off();
            Assert.Equal(new[] { 3 }, unlocked);
            // The #ENDING_3# form names the achievement by its Steam name. It must read the same
            // as A[3].
            Assert.True(OnSteam("ENDING_3") && Holds("A[#ENDING_3#]==1"));

            Global<AchievementsManager>.Instance.Reset();
            // A Reset must clear both the Steam flag and the condition value.
            Assert.False(OnSteam("ENDING_3") || Holds("A[3]==1"));
        }

        /// <summary>
        /// A map event whose page plays the cutscene prefab through the scene's addressables, then sets V[55]: a 6 s video
        /// with a subtitle at 0.5-1.5 s, a sound at 1 s and an English voice-over at 2 s.
        /// </summary>
        static AddressableVideoController Cutscene(AudioClip sound, AudioClip voice)
        {
            var prefab = new GameObject("Cutscene", typeof(RectTransform));
            // Unity runs no Awake on an inactive object, so the template's components stay idle
            // while fields are filled in.
            prefab.SetActive(false);
            var video = Child(prefab, "Video");
            var player = video.AddComponent<VideoPlayer>();
            player.playOnAwake = false;
            // The video's sound goes through this source. The test later expects its volume 0.5
            // and the music mixer group.
            player.SetTargetAudioSource(0, video.AddComponent<AudioSource>());
            var skip = Child(prefab, "Skip").AddComponent<Button>();
            // The skip button starts disabled, and the skip test expects a click to enable it. The
            // black fade and subtitle background start fully transparent, so their alpha shows
            // each change.
            skip.interactable = false;
            var fade = Child(prefab, "Black").AddComponent<Image>();
            fade.color = Color.clear;
            var background = Child(prefab, "SubtitlesBackground").AddComponent<Image>();
            background.color = Color.clear;
            With(prefab.AddComponent<AddressableVideoController>(), ("Clip", new VideoClip { name = "intro", length = 6 }), ("Player", player),
                ("Text", Child(background.gameObject, "Text").AddComponent<TextMeshProUGUI>()), ("SubtitlesBackground", background),
                ("SkipButton", skip), ("BlackFade", fade));

            // Shown from 0.5 s for 1 s, so it is gone by 1.5 s. The test expects the term to
            // display as "Forest".
            var subtitle = With(new AddressableVideoConfiguration.Subtitle(), ("timestamp", 0.5f), ("duration", 1f), ("text", new LocalizedString { mTerm = "Scenes/Forest" }));
            var voiceOver = With(new AddressableVideoConfiguration.LocalizedAudio(), ("clip", voice), ("volume", 0.7f), ("timestamp", 2f));
            var configuration = With(ScriptableObject.CreateInstance<AddressableVideoConfiguration>(), ("videoVolume", 0.5f),
                ("soundEffects", new[] { With(new AddressableVideoConfiguration.SoundEffect(), ("timestamp", 1f), ("clip", sound)) }),
                ("localizedSubtitles", new[] { With(new AddressableVideoConfiguration.LocalizedSubtitle(), ("language", "en"), ("subtitles", new[] { subtitle })) }),
                ("voiceOvers", new[] { With(new AddressableVideoConfiguration.VoiceOver(), ("language", "en"), ("localizedAudio", new[] { voiceOver })) }));

            // Set before the cutscene starts, so the sets tagged "en" are the ones the test
            // expects to play.
            LocalizationManager.CurrentLanguage = "English";
            var scene = new GameObject("Cutscenes");
            // The scene object stays inactive until References is set, so the AddressableCallable
            // starts with the "Intro" flow already in place. DestroyOnFinish is why the first
            // cutscene test expects the controller to be gone at the end.
            scene.SetActive(false);
            var flow = new AddressableFlow { Reference = new AssetReference(prefab), Params = new BindingDictionary { ["videoConfiguration"] = configuration }, DestroyOnFinish = true };
            Set(scene.AddComponent<AddressableCallable>(), "References", new AddressableDictionary { ["Intro"] = flow });
            scene.SetActive(true);
            // The page calls LoadAndRunAddressable with the "Intro" key, then sets V[55]. The
            // tests expect V[55] to stay 0 until the cutscene ends.
            XmlScriptTests.MapEvent("<page><call target='cutscenes' method='LoadAndRunAddressable'>Intro</call><eval>V[55]=1</eval></page>",
                ("cutscenes", scene)).Run();
            Frames(3);
            // The inactive template also carries a controller, so Single keeps only the active
            // copy. It throws when none or more than one is active.
            return Object.FindObjectsOfType<AddressableVideoController>().Single(c => c.gameObject.activeInHierarchy);
        }

        [Fact]
        public void ACutscenePlaysWithItsSubtitleSoundAndVoiceOverThenTheScriptGoesOn()
        {
            AudioClip boom = Clip("boom", 1f), voice = Clip("granny-en", 2f);
            var cutscene = Cutscene(boom, voice);
            var player = cutscene.GetComponentInChildren<VideoPlayer>();
            var text = cutscene.GetComponentInChildren<TextMeshProUGUI>();
            var source = player.GetComponent<AudioSource>();
            // At 0.8 s the subtitle window (0.5 to 1.5 s) is open and the 1 s sound has not
            // started.
            EngineLoop.StepUntil(() => player.time >= 0.8);

            Assert.True(player.isPlaying);
            Assert.Equal(0.5f, source.volume);
            Assert.Same(GlobalBehaviour<AudioManager>.Instance.GetMusicAudioMixer(), source.outputAudioMixerGroup);
            Assert.Equal("Forest", text.text);
            Assert.Equal(1f, text.transform.parent.GetComponent<Image>().color.a);
            // At 1.2 s the one-second sound that started at 1 s is still playing.
            EngineLoop.StepUntil(() => player.time >= 1.2);
            Assert.True(Playing(boom));
            // At 2.2 s the subtitle has ended (text empty, background alpha 0) and the voice-over,
            // started at 2 s, is playing at 0.7.
            EngineLoop.StepUntil(() => player.time >= 2.2);
            Assert.Equal("", text.text);
            Assert.Equal(0f, text.transform.parent.GetComponent<Image>().color.a);
            var voiceSource = GlobalBehaviour<AudioManager>.Instance.GetComponentsInChildren<AudioSource>().Single(s => s.clip == voice);
            Assert.True(voiceSource.isPlaying);
            Assert.Equal(0.7f, voiceSource.volume);
            Assert.True(Holds("V[55]==0"));

            // 2.2 s plus 4.2 s is about 6.4 s, past the 6 s clip. V[55] is then set, and Unity's
            // equality reports the destroyed controller as null.
            EngineLoop.StepFor(4.2f);
            Assert.True(Holds("V[55]==1"));
            Assert.True(cutscene == null);
        }

        [Fact]
        public void SkippingBeforeAnyVoiceOverFadesToBlackAndEndsTheCutscene()
        {
            var cutscene = Cutscene(Clip("boom", 1f), Clip("granny-en", 2f));
            var skip = cutscene.GetComponentInChildren<Button>();
            var black = cutscene.transform.Find("Black").GetComponent<Image>();
            Frames(10);
            Assert.False(skip.interactable);

            // After 10 frames the skip button is still disabled. The test expects a click anywhere
            // to enable it before it is pressed.
            Click();
            Assert.True(skip.interactable);
            skip.onClick.Invoke();
            // The black image must be fully opaque after 45 frames. Only after 15 more frames does
            // the script continue and set V[55].
            Frames(45);
            Assert.Equal(1f, black.color.a);
            Frames(15);
            Assert.True(Holds("V[55]==1"));
        }

        [Fact]
        public void TheTimelinesVideoTrackPreparesItsVideoBeforeTheClipAndStopsItAfter()
        {
            var timeline = ScriptableObject.CreateInstance<TimelineAsset>();
            // The clip runs from 1 s to 2 s of the timeline.
            var clip = timeline.CreateTrack<VideoScriptPlayableTrack>().CreateClip<VideoScriptPlayableAsset>();
            ((VideoScriptPlayableAsset)clip.asset).videoClip = new VideoClip { name = "Dream", length = 1 };
            clip.start = 1;
            clip.duration = 1;
            var nightmare = new GameObject("Nightmare");
            nightmare.SetActive(false);
            nightmare.AddComponent<PlayableDirector>().playableAsset = timeline;
            nightmare.SetActive(true);
            var director = nightmare.GetComponent<PlayableDirector>();
            // No VideoPlayer is added by hand, so the test expects the track to have created this
            // one under the director.
            var video = nightmare.GetComponentInChildren<VideoPlayer>();

            EngineLoop.StepUntil(() => director.time >= 0.8);
            // At 0.8 s, before the clip starts, the video must be prepared but not yet playing.
            Assert.True(video.isPrepared && !video.isPlaying);
            EngineLoop.StepUntil(() => director.time >= 1.5);
            Assert.True(video.isPlaying);
            // At 1.5 s the video has played about 0.5 s. Precision 1 rounds both values to one
            // decimal place.
            Assert.Equal(0.5, video.time, 1);
            EngineLoop.StepUntil(() => director.time >= 2.2);
            // After 2 s the video must be both stopped and released.
            Assert.False(video.isPlaying || video.isPrepared);
        }

        [Fact]
        public void TheBannersFadeInSideBySideCountTheirViewsAndClicksAndFadeOut()
        {
            var root = new GameObject("Banners", typeof(RectTransform));
            var row = Child(root, "Row");
            var slots = new[] { Child(row, "A").AddComponent<uGUIBannerSlot>(), Child(row, "B").AddComponent<uGUIBannerSlot>() };
            var system = root.AddComponent<BannerSystem>();
            system.fadeTime = 0.5f;
            system.bannerSlots = slots;
            system.platformConfigs = new[] { new BannerSystem.PlatformConfig { platform = BannerApiWrapper.Platforms.Android, gameId = "lucy" } };
            Frames(20);
            // Midway through the 0.5 s fade the second slot is only partly opaque. The range
            // allows for the frame timing.
            Assert.InRange(slots[1].GetComponent<Image>().color.a, 0.2f, 0.8f);
            Frames(20);

            var wrapper = root.GetComponent<BannerApiWrapper>();
            Assert.All(slots, s => Assert.True(s.gameObject.activeSelf && s.GetComponent<Image>().sprite != null && s.GetComponent<Image>().color.a == 1f));
            // One view is recorded per slot, in slot order, using the stub's path format with the
            // game id "lucy".
            Assert.Equal(new[] { "placeholder/lucy/0", "placeholder/lucy/1" }, wrapper.Views.Select(b => b.ImagePath));
            // 610 is two 300 px placeholder banners plus 10. The height is the placeholder's 100.
            Assert.Equal(new Vector2(610, 100), ((RectTransform)row.transform).sizeDelta);
            // 460 equals 300 + 10 + 150, the centre of the second banner after a 10 px gap. 50 is
            // half the 100 px height.
            Assert.Equal(new Vector2(460, 50), ((RectTransform)slots[1].transform).anchoredPosition);

            slots[1].BannerClicked();
            // The slot must report its own banner, and that banner must be the only recorded
            // click.
            Assert.Same(slots[1].banner, wrapper.Clicks.Single());
            system.Disable(true);
            Frames(40);
            // After Disable(true) and 40 frames, every slot must be inactive.
            Assert.All(slots, s => Assert.False(s.gameObject.activeSelf));
        }
    }
}
