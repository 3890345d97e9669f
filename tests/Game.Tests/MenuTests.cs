/*
 * Drives the title screen, pause menu, older in-game menu, tutorial overlay, tutorial selector and
 * debug window through simulated frames and input, then asserts on the state each one reaches.
 * Each test builds its objects in code. A GameObject is usually kept inactive while its fields are
 * written by name through Set, so its components wake with their references in place. MenuTest
 * supplies the shared log that Logged sequences append to, which lets a test check the order in
 * which transitions finished. It also supplies Listen, whose bus subscriptions Dispose removes
 * after each test. Most assertions follow a Frames wait long enough for a transition to end.
 */
using System.Collections.Generic;
using System.Linq;
using Game.Effects.Cinemachine;
using Game.UI;
using Game.UI.TitleScreen;
using Game.UI.Utils;
using Game.Utilities.View;
using MimeDex.EventSystem;
using MimeDex.Extensions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>The title menu, the pause menu, the tutorials and the debug window.</summary>
    public class MenuTests : MenuTest
    {
        /// <summary>
        /// Builds the full-screen black cover with its fade-in on entry switched off, so a scene
        /// starts visible; the exit check reads its Image colour through Singleton&lt;Cover&gt;.
        /// </summary>
        static void MakeCover()
        {
            var cover = new GameObject("Cover", typeof(Canvas), typeof(Image));
            cover.AddComponent<BlackCover>().FadeInOnEnter = false;
        }

        /// <summary>
        /// Tagged MainCamera so lookups of the main camera find it; the title test reads its z
        /// position to follow the camera between the menu and the slots.
        /// </summary>
        static Camera MakeCamera()
        {
            var go = new GameObject("Main Camera") { tag = "MainCamera" };
            go.AddComponent<Wiggle>();
            return go.AddComponent<Camera>();
        }

        [Fact]
        public void TheTitleMenuEntriesLeadToTheirScreensAndBack()
        {
            var camera = MakeCamera();
            MakeCover();
            var entries = new GameObject("Entries").AddComponent<MainMenuEntriesController>();
            // Three choices, each with what the entries controller drives: an Animator, a Button,
            // a sound that can be muted, and a CanvasGroup whose alpha the fades set.
            var choices = new[] { "New Game", "Options", "Exit" }.Select(n =>
            {
                var go = new GameObject(n, typeof(RectTransform));
                go.AddComponent<Animator>();
                go.AddComponent<Button>();
                go.AddComponent<UISelectableSound>();
                return go.AddComponent<CanvasGroup>();
            }).ToArray();
            Set(entries, "MenuChoices", choices);
            // Added to the first choice; the test expects it destroyed within two frames of the
            // title screen starting, and Unity's == null is true for destroyed objects.
            var prologue = choices[0].gameObject.AddComponent<PrologueMinigames>();
            var slotsGo = new GameObject("Slots");
            // Slots stays inactive until both its view references are written, so it wakes fully
            // wired.
            slotsGo.SetActive(false);
            var slots = slotsGo.AddComponent<SlotsController>();
            var back = new GameObject("Back").AddComponent<ViewComponent>();
            Set(slots, "BackButton", Ref(back, "CurrentState"));
            Set(slots, "JoypadButton", Ref(new GameObject("Joypad").AddComponent<ViewComponent>(), "CurrentState"));
            slotsGo.SetActive(true);
            var go = new GameObject("TitleScreen");
            // Inactive while its references and the six Logged sequences are set; activating it
            // afterwards starts the title screen with all its wiring in place.
            go.SetActive(false);
            var raycaster = go.AddComponent<GraphicRaycaster>();
            var title = go.AddComponent<TitleScreenController>();
            Set(title, "MainMenuRef", Ref(entries, "CurrentState", "IsAnimating"));
            Set(title, "SlotsRef", Ref(slots, "CurrentState", "IsAnimating"));
            Set(title, "MenuAppearSequence", Logged("menu"));
            Set(title, "MenuHideSequence", Logged("hide menu"));
            Set(title, "SlotAppearSequence", Logged("slots"));
            Set(title, "SlotHideSequence", Logged("hide slots"));
            Set(title, "OptionsAppearSequence", Logged("options"));
            Set(title, "OptionsHideSequence", Logged("hide options"));
            go.SetActive(true);
            // Just after start the raycaster is off, so the menu takes no clicks while it appears.
            Frames(2);
            Assert.True(prologue == null);
            Assert.False(raycaster.enabled);
            // Selecting entry 1 and waiting 20 frames lets the menu settle: the first choice at
            // full alpha, clicks accepted and its sound unmuted.
            entries.OnMenuCommandSelected(1);
            Frames(20);
            Assert.Equal(1f, choices[0].alpha);
            Assert.True(raycaster.enabled);
            Assert.False(choices[0].GetComponent<UISelectableSound>().Muted);

            // New Game: clicks are off during the transition, the other choices fade to 0 while
            // the chosen one stays at 1 and grows past 1.05 scale.
            entries.OnMenuCommandSelected(0);
            title.NewGameButtonPressed();
            Frames(10);
            Assert.False(raycaster.enabled);
            Frames(20);
            Assert.Equal(0f, choices[1].alpha);
            Assert.Equal(1f, choices[0].alpha);
            Assert.True(choices[0].transform.localScale.x > 1.05f);
            // After the transition the camera sits at z≈3 (checked to one decimal), the entries
            // are hidden, the slots' back button is shown and clicks are accepted again.
            Frames(100);
            Assert.Equal(3f, camera.transform.position.z, 1);
            Assert.False(entries.gameObject.activeSelf);
            Assert.True(back.gameObject.activeSelf);
            Assert.True(raycaster.enabled);

            // Going back restores every choice to full alpha and unit scale, with its Animator
            // enabled.
            title.BackToMenuButtonPressed();
            Frames(130);
            Assert.True(entries.gameObject.activeSelf && !back.gameObject.activeSelf);
            Assert.All(choices, c => Assert.True(c.alpha == 1f && c.transform.localScale == Vector3.one && c.GetComponent<Animator>().enabled));

            title.OptionsButtonPressed();
            Frames(130);
            Assert.False(entries.gameObject.activeSelf);
            title.OptionsBackButtonPressed();
            Frames(130);
            // Nine entries traced: the opening menu, then New Game (hide menu, slots), Back (hide
            // slots, menu), Options (hide menu, options) and its Back (hide options, menu).
            Assert.Equal(new[] { "menu", "hide menu", "slots", "hide slots", "menu", "hide menu", "options", "hide options", "menu" }, log);
            Assert.Equal(0f, camera.transform.position.z, 1);

            // Exit fades the cover to opaque black and makes the application quit.
            title.ExitButtonPressed();
            Frames(90);
            Assert.Equal(Color.black, Singleton<Cover>.Instance.GetComponent<Image>().color);
            Assert.True(Application.isQuitting);
        }

        /// <summary>
        /// Holds the key for exactly one frame, then releases it for one, so a handler that reacts
        /// on key-down sees a single press.
        /// </summary>
        static void Press(KeyCode key)
        {
            EngineLoop.SetKey(key, true);
            Frames(1);
            EngineLoop.SetKey(key, false);
            Frames(1);
        }

        [Fact]
        public void EscapeOpensThePauseMenuWhichStaysOpenInItsOptionsAndLeadsToTheTitles()
        {
            Global<JoypadStateManager>.Instance.Init();
            MakeCover();
            // The menu's show and hide events append "shown" and "hidden" to the log.
            var menu = new GameObject("GameMenu").AddComponent<GameMenu>();
            Set(menu, "OnShow", Logged("shown"));
            Set(menu, "OnHide", Logged("hidden"));
            // Collects, in order, each bool the menu sends through ActivateInterface.
            var active = new List<bool>();
            Get<BooleanUnityEvent>(menu, "ActivateInterface").AddListener(active.Add);
            var events = Listen();
            Frames(1);

            // Escape opens the menu and puts the game in the MENU state.
            Press(KeyCode.Escape);
            Frames(20);
            Assert.True(GameStateHandler.Is(GAMESTATES.MENU));
            // With its options open, Escape does not close the menu: the log still holds only
            // "shown".
            menu.OpenOptions();
            Press(KeyCode.Escape);
            Frames(20);
            Assert.Equal(new[] { "shown" }, log);
            // Once options are closed, Escape hides the menu: the interface receives false then
            // true, and the game is not idling.
            menu.CloseOptions();
            Frames(2);
            Press(KeyCode.Escape);
            Frames(20);
            Assert.Equal(new[] { "shown", "hidden" }, log);
            Assert.Equal(new[] { false, true }, active);
            Assert.False(GameStateHandler.IsIdling);
            // Only bus events whose names start with GAME_MENU are kept, and they are expected in
            // the order activate, show, unshow, deactivate.
            Assert.Equal(new[]
            {
                GameEventBus.EventNames.GAME_MENU_ACTIVATE, GameEventBus.EventNames.GAME_MENU_SHOW,
                GameEventBus.EventNames.GAME_MENU_UNSHOW, GameEventBus.EventNames.GAME_MENU_DEACTIVATE
            }, events.Select(e => e.name).Where(e => e.ToString().StartsWith("GAME_MENU")));

            // Reopens the menu, then leaves to the titles with slot1.xml as the current file: the
            // title scene loads, the save holds the scene that was active before, and the menu is
            // destroyed.
            Press(KeyCode.Escape);
            Frames(20);
            var map = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
            SaveService.CurrentFile = "slot1.xml";
            menu.ToTitles();
            Frames(40);
            Assert.Equal("TitleScreen", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            Assert.Equal(map, SaveGame.Load("slot1.xml").sceneName);
            Assert.True(menu == null);
        }

        [Fact]
        public void TheOldInGameMenuHoldsTheGameUntilCancelledAndTeleportsToItsPages()
        {
            MakeCover();
            // Kept inactive until the raycaster and menu are added; enabling it is what sets the
            // InGameMenu state.
            var go = new GameObject("InGameMenu");
            go.SetActive(false);
            go.AddComponent<GraphicRaycaster>();
            var menu = go.AddComponent<InGameMenu>();
            // Wires Cancel to Resume, so a Cancel press closes the menu.
            menu.OnCancelButton.AddListener(menu.Resume);
            go.SetActive(true);
            Frames(1);
            Assert.True(GameStateHandler.Is(GAMESTATES.InGameMenu));

            // Cancel resumes: the menu object deactivates and the state returns to Normal.
            Cancel();
            Frames(1);
            Assert.False(go.activeSelf);
            Assert.True(GameStateHandler.Is(GAMESTATES.Normal));
            // Reopened, a one-frame press of the Start button also closes it.
            go.SetActive(true);
            Frames(1);
            EngineLoop.SetButton("Start", true);
            Frames(1);
            EngineLoop.SetButton("Start", false);
            Frames(1);
            Assert.False(go.activeSelf);

            // Two page requests back to back: the test expects the first one, Options, to be the
            // scene loaded, not Achievements.
            go.SetActive(true);
            menu.ToOptions();
            menu.ToAchievements();
            Frames(60);
            Assert.Equal("Options", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        }
        static RectTransform Rect(string name, Transform parent)
        {
            var rect = new GameObject(name, typeof(RectTransform)).GetComponent<RectTransform>();
            rect.SetParent(parent);
            return rect;
        }

        /// <summary>
        /// Builds the tutorial overlay under a canvas scaled from 1920x1080, with its panel, text,
        /// text group, tab, spotlight image and four blockers as children. The Tutorial object
        /// stays inactive until every field is set. The panel is then hidden, so a test can see the
        /// tutorial show it.
        /// </summary>
        TutorialManager MakeTutorialOverlay()
        {
            var canvas = new GameObject("UI", typeof(Canvas));
            canvas.AddComponent<CanvasScaler>().referenceResolution = new Vector2(1920, 1080);
            var go = new GameObject("Tutorial");
            go.SetActive(false);
            go.transform.SetParent(canvas.transform);
            var tutorial = go.AddComponent<TutorialManager>();
            var panel = Rect("Panel", go.transform);
            Set(tutorial, "Panel", panel);
            Set(tutorial, "TextComponent", Rect("Text", panel).gameObject.AddComponent<TMPro.TextMeshProUGUI>());
            Set(tutorial, "TextGroupComponent", Rect("TextGroup", panel));
            Set(tutorial, "TabComponent", Rect("Tab", panel).gameObject.AddComponent<Image>());
            var spotlight = Rect("Spotlight", go.transform).gameObject.AddComponent<Image>();
            // The spotlight image gets its own material, and the tests read its _Params and
            // _ParamsLength.
            spotlight.material = new Material(Shader.Find("UI/Spotlight"));
            Set(tutorial, "SpotlightController", spotlight.gameObject.AddComponent<Game.Effects.UISpotlightController>());
            foreach (var side in new[] { "Top", "Bottom", "Left", "Right" })
            {
                // Each blocker is stored under the field named after its side, such as TopBlocker.
                Set(tutorial, side + "Blocker", Rect(side, panel));
            }
            Set(tutorial, "TextAppear", Logged("text in"));
            Set(tutorial, "TextDisappear", Logged("text out"));
            go.SetActive(true);
            panel.gameObject.SetActive(false);
            return tutorial;
        }

        static TMPro.TextMeshProUGUI Text(TutorialManager tutorial) => Get<TMPro.TextMeshProUGUI>(tutorial, "TextComponent");

        /// <summary>
        /// Returns the named blocker's sizeDelta, its size in the canvas's reference units.
        /// </summary>
        static Vector2 Blocker(TutorialManager tutorial, string side) => Get<RectTransform>(tutorial, side + "Blocker").sizeDelta;

        [Fact]
        public void TheTutorialCommandHoldsTheGameWithItsTextUntilAClickInsideTheSpotlight()
        {
            var tutorial = MakeTutorialOverlay();
            var panel = Get<RectTransform>(tutorial, "Panel").gameObject;
            var events = Listen();
            // The page shows a tutorial and sets V[20] only after it, so V[20]==1 shows the page
            // ran to its end.
            var mapEvent = new GameObject("event").AddComponent<MapEvent>();
            Set(mapEvent, "script", new TextAsset("<event><page><tutorial size='0.1' position='0.2,0.1' event='MouseDown' anchor='0.5,0.5'>yes</tutorial>" +
                "<eval>V[20]=1</eval></page></event>"));
            mapEvent.Run();
            Frames(60);
            // Shown and waiting: the text "Yes" for the content "yes", with the game PAUSED.
            Assert.True(panel.activeSelf);
            Assert.Equal("Yes", Text(tutorial).text);
            Assert.Equal(TutorialStatus.Waiting, tutorial.Status);
            Assert.True(GameStateHandler.Is(GAMESTATES.PAUSED));
            // Blocker sizes in the 1920x1080 reference space: the top one is 324 tall and the left
            // one 1236 wide.
            Assert.Equal(324f, Blocker(tutorial, "Top").y, 2);
            Assert.Equal(1236f, Blocker(tutorial, "Left").x, 2);
            // First spotlight circle: x is the position's 0.2 scaled by the 16:9 aspect, 0.2×16/9
            // ≈ 0.356; y is the position's 0.1 and w is -1, and exactly one circle is set.
            var spotlight = Get<Game.Effects.UISpotlightController>(tutorial, "SpotlightController").GetComponent<Image>().material;
            var circle = spotlight.GetVectorArray("_Params")[0];
            Assert.Equal(0.2f * 16f / 9f, circle.x, 3);
            Assert.Equal((0.1f, -1f, 1), (circle.y, circle.w, spotlight.GetInt("_ParamsLength")));

            // A one-frame left click closes it: the script resumes as CINEMATIC and TutorialClosed
            // is raised.
            EngineLoop.SetMouseButton(0, true);
            Frames(1);
            EngineLoop.SetMouseButton(0, false);
            Frames(3);
            Assert.True(GameStateHandler.Is(GAMESTATES.CINEMATIC));
            Assert.Contains(events, e => e.name == GameEventBus.EventNames.TutorialClosed);
            // After the fade-out the panel is hidden, the status is None, the page has set V[20],
            // and the text appeared and disappeared once each.
            Frames(60);
            Assert.False(panel.activeSelf);
            Assert.Equal(TutorialStatus.None, tutorial.Status);
            Assert.True(ConditionParser.ParseExpression("V[20]==1", false));
            Assert.Equal(new[] { "text in", "text out" }, log);
        }

        /// <summary>
        /// Builds a step by writing its fields by name: a condition, the type, a localized term,
        /// one spotlight of radius 0.2 and the event that ends it.
        /// </summary>
        static TutorialStep TutorialStep(string condition, TutorialTypes type, string term, GameEventBus.EventNames next)
        {
            var step = new TutorialStep();
            Set(step, "Condition", condition);
            Set(step, "type", type);
            Set(step, "translation", new I2.Loc.LocalizedString { mTerm = term });
            Set(step, "spotlights", new[] { new Spotlight { radius = 0.2f } });
            Set(step, "nextStepEvent", next);
            return step;
        }

        [Fact]
        public void ATutorialAssetRunsItsActiveStepsEachUntilItsEvent()
        {
            var tutorial = MakeTutorialOverlay();
            var asset = ScriptableObject.CreateInstance<TutorialAsset>();
            // S[9] is not set here, so the first step's condition fails, and the tutorial is
            // expected to open on the second step, whose term "no" shows as "No".
            Set(asset, "steps", new[]
            {
                TutorialStep("S[9]==1", TutorialTypes.FocusArea, "Enabled", GameEventBus.EventNames.Invalid),
                TutorialStep("1", TutorialTypes.BlackText, "no", GameEventBus.EventNames.ItemCompleted),
                TutorialStep("1", TutorialTypes.FocusArea, "Disabled", GameEventBus.EventNames.KeyboardPressed),
            });
            var minigame = new GameObject("Minigame").AddComponent<Game.Effects.Cinemachine.Wiggle>();
            // RunTutorial is called on a Wiggle component, and the overlay built above is the one
            // that shows its text.
            minigame.RunTutorial(asset);
            Frames(60);
            Assert.Equal("No", Text(tutorial).text);
            // A BlackText step shows no tab: its scale is zero.
            Assert.Equal(Vector3.zero, Get<Image>(tutorial, "TabComponent").transform.localScale);
            Assert.False(GameStateHandler.IsIdling);
            // A mouse press does not end a step that waits for ItemCompleted; the text is still
            // "No" 30 frames later.
            EngineLoop.SetMouseButton(0, true);
            Frames(30);
            Assert.Equal("No", Text(tutorial).text);

            // ItemCompleted moves on to the third step, which waits for KeyboardPressed; a Submit
            // press then ends the tutorial.
            GameEventBus.DispatchEvent(GameEventBus.EventNames.ItemCompleted);
            Frames(120);
            Assert.Equal("Disabled", Text(tutorial).text);
            Assert.Equal(TutorialStatus.Waiting, tutorial.Status);
            IControl.Actions.Submit.SetPressed(true);
            Frames(60);
            Assert.Equal(TutorialStatus.None, tutorial.Status);
        }
        [Fact]
        public void TheTutorialSelectorDimsAroundItsFocusAndFadesAway()
        {
            var go = new GameObject("Selector", typeof(Canvas), typeof(CanvasGroup));
            // The canvas starts disabled, so the test can see Setup enable it.
            go.GetComponent<Canvas>().enabled = false;
            var selector = go.AddComponent<TutorialSelector>();
            selector.FocusElement = Rect("Focus", go.transform);
            // Setup runs through the singleton instance, which is the selector just made; after 20
            // frames the canvas is on, the group at alpha 0.7 and the focus rect sized by the
            // second vector, (300,200).
            selector.StartCoroutine(Singleton<TutorialSelector>.Instance.Setup(new Vector2(100, 50), new Vector2(300, 200)));
            Frames(20);
            Assert.True(go.GetComponent<Canvas>().enabled);
            Assert.Equal(0.7f, go.GetComponent<CanvasGroup>().alpha, 2);
            Assert.Equal(new Vector2(300, 200), selector.FocusElement.sizeDelta);

            // Hide turns the canvas back off.
            selector.StartCoroutine(selector.Hide());
            Frames(20);
            Assert.False(go.GetComponent<Canvas>().enabled);
        }
        [Fact]
        public void TheDebugWindowShowsTheStateRunsTypedConditionsAndGivesItems()
        {
            var info = new GameObject("Info").AddComponent<TMPro.TextMeshProUGUI>();
            // DebugInformation writes the state summary into the text on its own object.
            info.gameObject.AddComponent<Game.UI.DebugWindow.DebugInformation>();
            var box = new GameObject("box");
            var mapEvent = new GameObject("Sign").AddComponent<MapEvent>();
            // A one-second tween keeps the event running, so the summary is read while the state
            // is CINEMATIC and the running event is Sign.
            Set(mapEvent, "script", new TextAsset("<event><page><tween subject='box' type='move' time='1' ease='1' value='2,0,0'/></page></event>"));
            var bindings = new BindingDictionary();
            bindings["box"] = box;
            Set(mapEvent, "bindings", bindings);
            mapEvent.Run();
            mapEvent.Translation("yes");
            Frames(10);
            // Expected summary: the state, the last bus event, a blank line, the key passed to
            // Translation and the running event's object name.
            Assert.Equal("GameState: " + GAMESTATES.CINEMATIC + "\nLast EventBus: EventNameStart\n\nTranslation Key: yes\nCurrently Running: Sign", info.text);

            var evaluation = new GameObject("Evaluation").AddComponent<Game.UI.DebugWindow.Evaluation>();
            evaluation.InputField = new GameObject("Input").AddComponent<TMPro.TMP_InputField>();
            evaluation.OutputField = new GameObject("Output").AddComponent<TMPro.TextMeshProUGUI>();
            // A valid assignment echoes its value and is applied; malformed text turns the output
            // red with a message.
            evaluation.InputField.text = "V[5]=3";
            evaluation.Evaluate();
            Assert.Equal("Output for `V[5]=3`: 3", evaluation.OutputField.text);
            Assert.True(ConditionParser.ParseExpression("V[5]==3", false));
            evaluation.InputField.text = "V[5";
            evaluation.Evaluate();
            Assert.Equal(Color.red, evaluation.OutputField.color);
            Assert.NotEmpty(evaluation.OutputField.text);

            var assets = new GameObject("Assets");
            // Assets stays inactive so the row template never wakes; the Instantiator copies it
            // under Items for each inventory entry.
            assets.SetActive(false);
            var row = new GameObject("Row").AddComponent<TMPro.TextMeshProUGUI>().gameObject.AddComponent<Game.UI.DebugWindow.ItemElement>();
            row.transform.SetParent(assets.transform);
            row.TextComponent = row.GetComponent<TMPro.TextMeshProUGUI>();
            var items = new Game.UI.DebugWindow.Instantiator { Prefab = row.gameObject, Parent = new GameObject("Items").transform };
            // Each inventory entry is wrapped in a MapMenu Item, and items[0] is the element made
            // for the first one.
            items.Initialize(new ObservableList<Game.UI.MapMenu.Item>(InventoryDatabase.Instance.Items.Select(i => new Game.UI.MapMenu.Item { Reference = i })));
            var first = (Game.UI.DebugWindow.ItemElement)items[0];
            Frames(1);
            // The row shows the item name, and after GiveItem the count too: "Item1 x1".
            Assert.Equal("Item1", first.TextComponent.text);
            first.GiveItem();
            Frames(1);
            Assert.Equal("Item1 x1", first.TextComponent.text);

            // LeftAlt and J held together switch joypad debugging on, and the input mode becomes
            // Joypad.
            EngineLoop.SetKey(KeyCode.LeftAlt, true);
            EngineLoop.SetKey(KeyCode.J, true);
            Frames(1);
            Assert.True(Game.UI.DebugWindow.DebugUtils.UpdateJoypadDebugging());
            Assert.Equal(IControl.Modes.Joypad, IControl.Mode);
        }
    }

    /// <summary>Base of the UI tests: a log of what the scene's sequences did, and scene parts they share.</summary>
    public abstract class MenuTest : EngineTest
    {
        /// <summary>
        /// Filled by every Logged sequence of the test in the order their steps fired; xUnit makes
        /// a fresh instance per test, so each test starts with an empty log.
        /// </summary>
        protected readonly List<string> log = new List<string>();

        /// <summary>A sequence that logs the entry after a short wait, as a fade would end.</summary>
        protected UnityEventSequence Logged(string entry)
        {
            // One step delayed 0.2 seconds, with a new sequence per call, so each transition logs
            // its own entry.
            var step = new UnityEventSequence.Step { Delay = 0.2f };
            step.Event.AddListener(() => log.Add(entry));
            return new UnityEventSequence { Steps = new[] { step } };
        }

        /// <summary>
        /// Builds a view reference from its component and the names of the members it binds; the
        /// title test binds CurrentState and, for the menus it waits on, IsAnimating.
        /// </summary>
        protected static ViewComponentRef Ref(ViewComponent component, params string[] bindings)
        {
            var reference = new ViewComponentRef();
            Set(reference, "Component", component);
            Set(reference, "Bindings", bindings);
            return reference;
        }

        /// <summary>
        /// Undo actions collected by Listen and run by Dispose.
        /// </summary>
        readonly List<System.Action> disposals = new List<System.Action>();

        /// <summary>The bus events raised from now on.</summary>
        protected List<(GameEventBus.EventNames name, Params data)> Listen()
        {
            // The returned list fills as events are raised, keeping each event's name and params.
            var events = new List<(GameEventBus.EventNames, Params)>();
            System.Action<GameEventBus.EventNames, Params> listener = (name, data) => events.Add((name, data));
            GameEventBus.OnEvent += listener;
            // OnEvent is a static event, so a listener left attached would keep collecting events
            // in later tests.
            disposals.Add(() => GameEventBus.OnEvent -= listener);
            return events;
        }

        public override void Dispose()
        {
            // Listeners are removed before the base teardown runs.
            disposals.ForEach(d => d());
            base.Dispose();
        }

        /// <summary>Presses and releases the Cancel action.</summary>
        protected static void Cancel()
        {
            // Down for one frame, then up for one, so the action registers as a single press.
            IControl.Actions.Cancel.SetPressed(true);
            Frames(1);
            IControl.Actions.Cancel.SetPressed(false);
            Frames(1);
        }
    }
}
