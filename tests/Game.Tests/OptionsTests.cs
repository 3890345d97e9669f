/*
 * Checks the options screen's dropdown switchers for resolution, window mode, quality, vsync,
 * subtitles and language, along with translated labels and the version text. Row builds each
 * dropdown inactive with a preset index, its translation components and its switcher. It wires the
 * switcher's OnValueChanged by reflection, so setting dropdown.value in a test applies the choice.
 * The display test reads the engine settings back, and the language test switches languages and
 * reads the relabelled texts. Dispose restores the global settings both tests change.
 */
using System.Linq;
using Game.UI.Options;
using MimeDex.EventSystem;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>The options screen: display settings, language, subtitles and the version label.</summary>
    public class OptionsTests : EngineTest
    {
        /// <summary>
        /// Language, screen, quality, vsync and frame rate are process-wide, so they are reset to
        /// English, 1920x1080 full-screen window, quality 2, vsync 1 and the default frame rate
        /// before the next test.
        /// </summary>
        public override void Dispose()
        {
            TranslationManager.CurrentLanguage = "English";
            Screen.SetResolution(1920, 1080, FullScreenMode.FullScreenWindow);
            QualitySettings.SetQualityLevel(2);
            QualitySettings.vSyncCount = 1;
            Application.targetFrameRate = -1;
            base.Dispose();
        }

        /// <summary>A dropdown as an options row holds it: a caption, the wrapper, the switcher wired to its value event.</summary>
        static Dropdown Row<T>(string name, Transform parent = null, int saved = 0) where T : Component
        {
            // Inactive until the dropdown, caption, preset index, translation components and
            // switcher are all in place, so each wakes seeing the others.
            var go = new GameObject(name);
            go.SetActive(false);
            go.transform.SetParent(parent);
            var dropdown = go.AddComponent<Dropdown>();
            dropdown.captionText = new GameObject("Label").AddComponent<Text>();
            // Presets the selected index through the private field instead of the value property's
            // setter.
            Set(dropdown, "m_Value", saved);
            go.AddComponent<TranslationManager>();
            go.AddComponent<DropdownWrapper>();
            var switcher = go.AddComponent<T>();
            // Looks up a public method named OnValueChanged on the switcher; a switcher without
            // one gets no listener, and the index reaches Invoke boxed in an object array.
            var changed = typeof(T).GetMethod("OnValueChanged");
            if (changed != null)
            {
                dropdown.onValueChanged.AddListener(i => changed.Invoke(switcher, new object[] { i }));
            }
            go.SetActive(true);
            return dropdown;
        }

        static string[] Options(Dropdown dropdown) => dropdown.options.Select(o => o.text).ToArray();

        [Fact]
        public void DisplayOptionsListTheChoicesShowTheCurrentOneAndApplyAChange()
        {
            // With the screen at 1600x900 and the resolution row preset to index 1, the caption is
            // expected to read 1600x900, the second of the three listed sizes.
            Screen.SetResolution(1600, 900, FullScreenMode.FullScreenWindow);
            var resolution = Row<ResolutionSwitcher>("Resolution", saved: 1);
            var mode = Row<FullscreenModeSwitcher>("Mode");
            var quality = Row<QualitySwitcher>("Quality");
            var vsync = Row<VSyncSwitcher>("VSync");
            Frames(3);
            Assert.Equal(new[] { "1920x1080", "1600x900", "1280x720" }, Options(resolution));
            Assert.Equal("1600x900", resolution.captionText.text);
            Assert.Equal(new[] { "ExclusiveFullScreen", "FullScreenWindow", "Windowed" }, Options(mode));
            // The other captions follow the current settings: FullScreenWindow mode, quality level
            // 2 shown as High, and vsync Enabled.
            Assert.Equal("FullScreenWindow", mode.captionText.text);
            Assert.Equal(new[] { "Low", "Medium", "High" }, Options(quality));
            Assert.Equal("High", quality.captionText.text);
            Assert.Equal("Enabled", vsync.captionText.text);

            // Each assignment raises onValueChanged, and the switcher applies it at once: index 2
            // gives 1280x720 windowed, quality index 0 gives level 0, and vsync index 1 sets
            // vSyncCount to 0 with the frame rate left at -1.
            resolution.value = 2;
            mode.value = 2;
            quality.value = 0;
            vsync.value = 1;
            Assert.Equal((1280, 720, FullScreenMode.Windowed), (Screen.width, Screen.height, Screen.fullScreenMode));
            Assert.Equal(0, QualitySettings.GetQualityLevel());
            Assert.Equal((0, -1), (QualitySettings.vSyncCount, Application.targetFrameRate));

            // After the settings are changed outside the switchers, the static Setup calls are
            // expected to bring back the choices made above: quality 0 and vsync 0.
            QualitySettings.SetQualityLevel(2);
            QualitySettings.vSyncCount = 1;
            QualitySwitcher.Setup();
            VSyncSwitcher.Setup();
            Assert.Equal((0, 0), (QualitySettings.GetQualityLevel(), QualitySettings.vSyncCount));
        }

        [Fact]
        public void ChoosingALanguageRelabelsTheOptionsEachTime()
        {
            // The panel carries the translator; under it are a plain label, a plain dropdown and
            // three switcher rows.
            var panel = new GameObject("Options");
            panel.AddComponent<TranslationManager>();
            panel.AddComponent<UITranslator>();
            // The label gets no text of its own; the test expects it to read "Sì" in Italian and
            // "Yes" in English.
            var label = new GameObject("Yes").AddComponent<Text>();
            label.transform.SetParent(panel.transform);
            var plain = new GameObject("Plain").AddComponent<Dropdown>();
            plain.transform.SetParent(panel.transform);
            plain.options.Add(new Dropdown.OptionData("Enabled"));
            var subtitles = Row<SubtitlesSwitcher>("Subtitles", panel.transform);
            var vsync = Row<VSyncSwitcher>("VSync", panel.transform);
            var language = Row<LanguageSwitcher>("Language", panel.transform);
            var version = new GameObject("Version").AddComponent<TMPro.TextMeshProUGUI>().gameObject.AddComponent<GameVersionDisplay>();
            Frames(3);
            Assert.Equal("English", language.captionText.text);
            Assert.Equal("v" + Application.version, version.GetComponent<TMPro.TextMeshProUGUI>().text);

            // Index 1 selects Italian, and one frame later every text under the panel is
            // relabelled, including the plain dropdown's option and the captions.
            language.value = 1;
            Frames(1);
            Assert.Equal("Italian", TranslationManager.CurrentLanguage);
            Assert.Equal("Sì", label.text);
            Assert.Equal(new[] { "Attivo" }, Options(plain));
            Assert.Equal(new[] { "Sì", "No" }, Options(subtitles));
            Assert.Equal("Attivo", vsync.captionText.text);

            // Back at index 0, English, the labels revert, so relabelling works in both
            // directions.
            language.value = 0;
            Frames(1);
            Assert.Equal(new[] { "Enabled" }, Options(plain));
            Assert.Equal("Yes", label.text);
            Assert.Equal("Yes", subtitles.captionText.text);

            // Subtitles index 1 is stored as 1 under "Subtitles", and the language is kept under
            // "Language".
            subtitles.value = 1;
            Assert.Equal(1, PlayerPrefs.GetInt("Subtitles"));
            Assert.Equal("English", PlayerPrefs.GetString("Language"));
        }
    }
}
