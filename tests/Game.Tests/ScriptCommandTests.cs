/*
 * Runs script commands as a map event's page, with named bindings, and checks their effects across
 * frames. The commands cover tweens, music and crossfades, sound effects and the SFX mixer, and
 * saving. Other tests cover a service's status reaching its watchers, the language option, the
 * list panel's blur and game state, and leaving for the title screen. Many tests put
 * `<eval>V[20]=1</eval>` after a command and read it with Holds. V[20] is set only once the script
 * moves past the command, which shows whether the command made the script wait. Tests that change
 * shared static values, such as the save file, muted footsteps or the language, restore them in
 * finally.
 */
using System.Linq;
using Game.Audio;
using Game.Effects;
using Game.Effects.PostProcessing;
using Game.Songs.Children;
using Game.UI;
using Game.UI.Options;
using Game.Utilities;
using Game.Utilities.StateX;
using MimeDex.EventSystem;
using MimeDex.Extensions;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>Script commands for tweens, music, sounds and saving; services, the language option, the menus' blur, going back to the title.</summary>
    public class ScriptCommandTests : EngineTest
    {
        static AudioManager Audio => GlobalBehaviour<AudioManager>.Instance;

        /// <summary>Runs the commands as a map event's one page, with its bindings.</summary>
        static void Run(string commands, params (string name, Object value)[] bindings)
        {
            var mapEvent = new GameObject("event").AddComponent<MapEvent>();
            // The commands become a single page of a single event. Each binding is stored under
            // its name, so command text such as subject='box' refers to the bound object.
            Set(mapEvent, "script", new TextAsset("<event><page>" + commands + "</page></event>"));
            var dictionary = new BindingDictionary();
            foreach (var (name, value) in bindings)
            {
                dictionary[name] = value;
            }
            Set(mapEvent, "bindings", dictionary);
            mapEvent.Run();
        }

        static bool Holds(string condition) => ConditionParser.ParseExpression(condition, false);

        /// <summary>
        /// Clips default to one second, which matters for how long a played sound stays in Playing.
        /// </summary>
        static AudioClip Clip(string name, float length = 1f) => new AudioClip { name = name, length = length };

        static MusicTrack Track(string name, float volume)
        {
            var track = ScriptableObject.CreateInstance<MusicTrack>();
            // The 100-second clip keeps the track playing through every frame a test steps.
            Set(track, "audioFile", Clip(name, 100f));
            Set(track, "volume", volume);
            return track;
        }

        /// <summary>
        /// Lists the audio manager's child sources that hold this clip and are playing, so a test
        /// can count how many times a sound was started.
        /// </summary>
        static AudioSource[] Playing(AudioClip clip) => Audio.GetComponentsInChildren<AudioSource>().Where(s => s.clip == clip && s.isPlaying).ToArray();

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void TheScriptWaitsForATweenUnlessItIsAsync(bool async)
        {
            var box = new GameObject("box");
            // The tween moves the box to x = 2 over 0.5 s. After 10 frames it must be partway,
            // between 0.1 and 1.9.
            Run("<tween subject='box' type='move' time='0.5' ease='1' value='2,0,0'" + (async ? " async=''" : "") + "/><eval>V[20]=1</eval>", ("box", box));
            Frames(10);
            Assert.InRange(box.transform.position.x, 0.1f, 1.9f);
            // At that point V[20] is set only in the async case, since otherwise the script waits
            // for the tween to end.
            Assert.Equal(async, Holds("V[20]==1"));

            // Forty frames in all is past the tween's end, so the box is at x = 2 and the eval has
            // run either way.
            Frames(30);
            Assert.Equal(2f, box.transform.position.x, 3);
            Assert.True(Holds("V[20]==1"));
        }

        [Fact]
        public void MusicCommandsPlayCrossfadePauseAndFade()
        {
            var forest = Track("forest", 0.8f);
            var village = Track("village", 0.5f);
            Run("<music>forest</music>", ("forest", forest));
            Frames(1);
            var first = Audio.CurrentPlayer;
            Assert.True(first.IsPlaying && first.Track == forest);

            // With fade, village crossfades in. After 70 frames the forest player has stopped and
            // a different player holds village.
            Run("<music fade=''>village</music>", ("village", village));
            Frames(70);
            Assert.False(first.IsPlaying);
            Assert.Same(village, Audio.CurrentPlayer.Track);

            // A value of 1 pauses the current track, and a later 0 resumes it.
            Run("<music_control>1</music_control>");
            Frames(1);
            Assert.False(Audio.CurrentPlayer.IsPlaying);

            // The second control fades to value 0.5 over 0.5 s and holds the script until done.
            // The resulting volume is 0.5 times village's own 0.5, which gives the asserted 0.25.
            Run("<music_control>0</music_control><music_control value='0.5' time='0.5'>100</music_control><eval>V[20]=1</eval>");
            Frames(10);
            Assert.True(Audio.CurrentPlayer.IsPlaying);
            Assert.False(Holds("V[20]==1"));
            Frames(30);
            Assert.True(Holds("V[20]==1"));
            Assert.Equal(0.25f, Audio.CurrentPlayer.GetComponent<AudioSource>().volume, 3);

            // An empty music command with fade_out stops the current track after the half-second
            // fade.
            Run("<music fade_out='0.5'></music>");
            Frames(40);
            Assert.False(Audio.CurrentPlayer.IsPlaying);
        }

        [Fact]
        public void SoundCommandsReachTheSFXPlayerAndItsChannel()
        {
            var bell = Clip("bell");
            try
            {
                // After the sfx starts, the script waits on a 0.5 s sfx_control before the eval.
                // The final sfx_control 0 then mutes footsteps and drops the SFX mixer group.
                Run("<sfx volume='0.4' pitch='1.5'>bell</sfx><sfx_control time='0.5'>100</sfx_control><eval>V[20]=1</eval><sfx_control>0</sfx_control>", ("bell", bell));
                Frames(1);
                var source = Playing(bell).Single();
                Assert.Equal(0.4f, source.volume, 3);
                Assert.Equal(1.5f, source.pitch);
                // One frame in, the control is still fading, so neither the eval nor the mute has
                // happened.
                Assert.False(Holds("V[20]==1") || FootstepsHandler.Muted);

                Frames(35);
                Assert.True(Holds("V[20]==1") && FootstepsHandler.Muted);
                Audio.GetSFXAudioMixer().audioMixer.GetFloat("SFXGroupVolume", out var level);
                // -80 dB is the bottom of a Unity mixer's volume range, which means the channel is
                // silenced.
                Assert.Equal(-80f, level, 1);
            }
            finally
            {
                // Muted is static, so it is cleared to keep other tests unaffected.
                FootstepsHandler.Muted = false;
            }
        }

        [Fact]
        public void TheSaveCommandWaitsForTheSaveWhileTheIndicatorPlays()
        {
            var indicator = new GameObject("Saving");
            indicator.SetActive(false);
            // A one-second Saving clip outlasts the few frames the save takes, so the indicator is
            // still in that state when checked.
            indicator.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController
            {
                animationClips = new[] { new AnimationClip { name = "Saving", length = 1f } }
            };
            Set(indicator.AddComponent<SavingIndicatorController>(), "animationName", "Saving");
            indicator.SetActive(true);
            SaveService.CurrentFile = "slot1.xml";
            // V[3] = 2 is set before saving so the file on disk can be checked for it.
            ConditionParser.Parse("V[3]=2").Evaluate();
            try
            {
                Frames(1);
                Run("<savegame/><eval>V[20]=1</eval>");
                // Right after the save command the eval hasn't run, so the script is held while
                // saving. Two frames later the save is done.
                Assert.False(Holds("V[20]==1"));
                Frames(2);

                Assert.True(Holds("V[20]==1"));
                Assert.Equal(2, SaveGame.Load("slot1.xml").mapData.variables[3]);
                Assert.True(indicator.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Saving"));
            }
            finally
            {
                SaveService.CurrentFile = null;
            }
        }

        [Fact]
        public void AServiceStateChangeReachesTheControllersWatchingIt()
        {
            // Frees any service left from earlier so the handler sees the one put after it starts.
            StateManager.Free<GridService>();
            var done = Clip("done");
            var handler = new GameObject("Yarn").AddComponent<YarnSoundsHandler>();
            Set(Get<AudioInfo>(handler, "completeSound"), "clip", done);
            Frames(1);
            var service = StateManager.Put<GridService>();

            // An update with the default status plays nothing. Completed then starts the complete
            // sound once.
            service.Update();
            Frames(1);
            Assert.Empty(Playing(done));
            service.Status = Statuses.Completed;
            service.Update();
            Frames(1);
            Assert.Single(Playing(done));

            // After the handler is destroyed, a further update starts no new sound. The one
            // earlier source is still within its one-second clip.
            Object.Destroy(handler.gameObject);
            Frames(1);
            service.Update();
            Frames(1);
            Assert.Single(Playing(done));
            StateManager.Free<GridService>();
        }

        [Fact]
        public void ChoosingALanguageInTheOptionsChangesTheTexts()
        {
            var option = new GameObject("Language");
            // Inactive until both components are added, so LanguageSwitcher starts with the
            // dropdown present and filled, with English selected.
            option.SetActive(false);
            var dropdown = option.AddComponent<Dropdown>();
            option.AddComponent<LanguageSwitcher>();
            option.SetActive(true);
            try
            {
                Assert.Equal("English", dropdown.options[dropdown.value].text);

                // Setting the dropdown's value switches the language. The translated text and the
                // saved preference both follow.
                dropdown.value = dropdown.options.FindIndex(o => o.text == "Italian");

                Assert.Equal("Attivo", option.GetComponent<TranslationManager>()["Enabled"]);
                Assert.Equal("Italian", PlayerPrefs.GetString("Language"));
            }
            finally
            {
                // CurrentLanguage is shared state, so it is put back to English.
                TranslationManager.CurrentLanguage = "English";
            }
        }

        [Fact]
        public void AListPanelBlursTheBackgroundWhileItIsOpen()
        {
            var blur = GlobalBehaviour<BackgroundBlurEffect>.Instance;
            // The blur's Init is a coroutine, so it runs on the blur's own behaviour across
            // frames.
            blur.StartCoroutine(blur.Init());
            var volume = blur.GetComponent<PostProcessVolume>();
            var panel = new GameObject("Letter");
            panel.SetActive(false);
            panel.AddComponent<CanvasGroup>().alpha = 0;
            var list = new GameObject("UI list").AddComponent<UIListController>();
            // The panel is keyed by the condition string that the register event names. Its clear
            // alpha and inactive state are the closed look.
            list.ConditionalUIs = new StringGameObjectDictionary { ["S[6]==1"] = panel };
            Set(list.OpenSound, "clip", Clip("open"));
            Set(list.CloseSound, "clip", Clip("close"));
            GameStateHandler.Instance.State = GAMESTATES.Normal;
            Frames(1);

            // Registering the condition opens its panel. Within 20 frames the blur weight reaches
            // 1 and the game state becomes UI.
            GameEventBus.DispatchEvent(GameEventBus.EventNames.UI_LIST_REGISTER, Params.Put("condition", "S[6]==1"));
            Frames(20);
            Assert.True(panel.activeSelf);
            Assert.Equal(1f, volume.weight);
            Assert.Equal(GAMESTATES.UI, GameStateHandler.Instance.State);

            // One full click closes the panel, returns the blur to 0 and the state to Normal.
            EngineLoop.SetMouseButton(0, true);
            Frames(1);
            EngineLoop.SetMouseButton(0, false);
            Frames(20);
            Assert.Equal(0f, volume.weight);
            Assert.Equal(GAMESTATES.Normal, GameStateHandler.Instance.State);
            Assert.False(panel.activeSelf);
        }

        [Fact]
        public void ListChecksFollowTheirConditionsWhenTheGameStateChangesUnlessTheirParentIsHidden()
        {
            // Builds an inactive check under a parent that is active or not.
            GameObject Check(bool parentActive)
            {
                var parent = new GameObject("Row");
                parent.SetActive(parentActive);
                var check = new GameObject("Check");
                check.transform.SetParent(parent.transform);
                check.SetActive(false);
                return check;
            }
            var hidden = Check(false);
            var shown = Check(true);
            var list = new GameObject("UI list").AddComponent<UIListController>();
            list.ConditionalUIs = new StringGameObjectDictionary();
            list.ConditionalChecks = new StringGameObjectDictionary { ["S[6]==1"] = hidden, ["S[7]==1"] = shown };
            // Both conditions are made true, so only the parent's visibility separates the two
            // checks.
            ConditionParser.Parse("S[6]=1").Evaluate();
            ConditionParser.Parse("S[7]=1").Evaluate();

            // The change back to Normal from UI re-evaluates the checks. The one under the hidden
            // parent stays inactive.
            GameStateHandler.Instance.State = GAMESTATES.UI;
            GameStateHandler.Instance.State = GAMESTATES.Normal;
            Assert.False(hidden.activeSelf);
            Assert.True(shown.activeSelf);
        }

        [Fact]
        public void AScriptCallTakesTheGameBackToTheTitleScreenWithTheMusicStopped()
        {
            Audio.PlayMusic(Track("forest", 1f));
            var titles = new GameObject("titles");
            titles.AddComponent<ToTitlesCallable>();
            // The call command invokes GoToTitleScreen on the bound object. Within three frames
            // the TitleScreen scene is active and the music has stopped.
            Run("<call target='titles' method='GoToTitleScreen'/>", ("titles", titles));
            Frames(3);

            Assert.Equal("TitleScreen", SceneManager.GetActiveScene().name);
            Assert.False(Audio.CurrentPlayer.IsPlaying);
        }

        [Fact]
        public void TheInGameMenuSavesAndLeavesForTheTitles()
        {
            var canvas = new GameObject("Canvas").AddComponent<Canvas>();
            var cover = new GameObject("Cover");
            cover.transform.SetParent(canvas.transform);
            cover.AddComponent<Image>();
            cover.AddComponent<BlackCover>();
            // An object in the current scene, whose destruction shows the scene was left.
            var map = new GameObject("menu");
            var go = new GameObject("InGameMenu");
            go.SetActive(false);
            go.AddComponent<GraphicRaycaster>();
            var menu = go.AddComponent<InGameMenu>();
            go.SetActive(true);
            SaveService.CurrentFile = "slot1.xml";
            ConditionParser.Parse("V[3]=2").Evaluate();
            Frames(1);

            menu.ToTitles();
            // Steps 1.5 s of engine time, covering the save and the scene change.
            EngineLoop.StepFor(1.5f);

            Assert.Equal(2, SaveGame.Load("slot1.xml").mapData.variables[3]);
            Assert.Null(SaveService.CurrentFile);
            // Unity's == compares a destroyed object as equal to null, so this is true once the
            // scene is unloaded.
            Assert.True(map == null);
            Assert.Equal("Intro", SceneManager.GetActiveScene().name);
        }
    }
}
