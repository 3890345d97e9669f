/*
 * Plays the Children song's minigames end to end: memory cards that combine into story scenes, a
 * storybook whose interactive scenes wait for a choice, and a yarn grid sewn by dragging across
 * cells. It also checks the grid service's step rules on their own. Helpers build prefabs under an
 * inactive holder, ScriptableObject assets with fields set by name, and map events whose XML
 * script calls one bound target and then evaluates a variable expression. Because that eval runs
 * after the call returns, V[25] afterwards shows that a minigame finished, and V[24] shows whether
 * it completed (1) or was cancelled or left (0). Mouse input goes through EngineLoop and time
 * advances with Frames.
 */
using System;
using System.Linq;
using Game.Audio;
using Game.Songs.Children;
using Game.Utilities;
using Game.Utilities.StateX;
using Game.Utilities.View;
using MimeDex.EventSystem;
using MimeDex.Extensions;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    /// <summary>The Children song's minigames, started from their event scripts and played to their end.</summary>
    public class ChildrenMinigameTests : EngineTest
    {
        /// <summary>
        /// Parent of every prefab; it is inactive, so prefabs never run their own components and
        /// only their instances do.
        /// </summary>
        readonly Transform assets;

        public ChildrenMinigameTests()
        {
            var holder = new GameObject("assets");
            holder.SetActive(false);
            assets = holder.transform;
            // Tagged MainCamera so that Camera.main finds it, which the storybook case relies on.
            new GameObject("Main Camera", typeof(Camera)) { tag = "MainCamera" };
            // Drops any GridService from StateManager so each case gets a new one.
            StateManager.Free<GridService>();
        }

        /// <summary>
        /// Every object gets a RectTransform up front so it can sit under canvases and layout
        /// components.
        /// </summary>
        static GameObject Make(string name, Transform parent, params Type[] types)
        {
            var go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent, false);
            foreach (var type in types)
            {
                go.AddComponent(type);
            }
            return go;
        }

        /// <summary>A prefab asset: kept out of the running scene, only instantiated.</summary>
        GameObject Prefab(string name, params Type[] types) => Make(name, assets, types);

        /// <summary>
        /// Creates a named asset and sets each listed private field in order.
        /// </summary>
        static T Asset<T>(string name, params (string field, object value)[] fields) where T : ScriptableObject
        {
            var asset = ScriptableObject.CreateInstance<T>();
            asset.name = name;
            foreach (var (field, value) in fields)
            {
                Set(asset, field, value);
            }
            return asset;
        }

        /// <summary>
        /// Returns the same target, so field setup can wrap a constructor or AddComponent call
        /// inline.
        /// </summary>
        static T With<T>(T target, params (string field, object value)[] fields)
        {
            foreach (var (field, value) in fields)
            {
                Set(target, field, value);
            }
            return target;
        }

        /// <summary>An image animated by DumbImageAnimator (card views, scene layers).</summary>
        static DumbImageAnimator Animated(GameObject go) => With(go.AddComponent<DumbImageAnimator>(), ("ImageComponent", go.AddComponent<Image>()));

        /// <summary>
        /// Wraps the page markup in an event document and binds one name to an object, so the
        /// script's target attribute resolves to it.
        /// </summary>
        static MapEvent Script(string page, string binding, Object value)
        {
            var mapEvent = new GameObject("event").AddComponent<MapEvent>();
            Set(mapEvent, "script", new TextAsset("<event><page>" + page + "</page></event>"));
            Set(mapEvent, "bindings", new BindingDictionary { [binding] = value });
            return mapEvent;
        }

        /// <summary>
        /// Evaluates a condition on game variables to a bool.
        /// </summary>
        static bool Holds(string condition) => ConditionParser.ParseExpression(condition, false);

        /// <summary>
        /// Labels are sorted so that the assertions ignore display order.
        /// </summary>
        static string[] Names(Transform list) => list.GetComponentsInChildren<TextMeshProUGUI>().Select(t => t.text).OrderBy(n => n).ToArray();

        /// <summary>
        /// First throws if no card in the list carries this label.
        /// </summary>
        static CardComponent CardView(Transform list, string name) => list.GetComponentsInChildren<CardComponent>().First(c => c.GetComponentInChildren<TextMeshProUGUI>().text == name);

        static void ClickCard(Transform list, string name)
        {
            CardView(list, name).OnClick();
            Frames(20);
        }

        /// <summary>Runs a map event whose script starts the prefab as an addressable minigame, with the given parameters.</summary>
        static MapEvent RunAddressable(GameObject prefab, params (string name, Object value)[] parameters)
        {
            // DestroyOnFinish removes the instance when the minigame ends, which is why the cases
            // later expect the found components to be null.
            var flow = new AddressableFlow { Reference = new AssetReference(prefab), Params = new BindingDictionary(), DestroyOnFinish = true };
            foreach (var (name, value) in parameters)
            {
                flow.Params[name] = value;
            }
            var callable = new GameObject("minigames").AddComponent<AddressableCallable>();
            Set(callable, "References", new AddressableDictionary { ["game"] = flow });
            // The eval adds 1 to V[25] only after LoadAndRunAddressable has returned, so V[25]
            // counts finished runs.
            var script = Script("<call target='minigames' method='LoadAndRunAddressable'>game</call><eval>V[25]=V[25]+1</eval>", "minigames", callable.gameObject);
            script.Run();
            return script;
        }

        /// <summary>
        /// A single-step sequence that calls one method on the target with an optional string
        /// argument.
        /// </summary>
        static UnityEventSequence Calling(GameObject target, string method, string argument = null)
            => new UnityEventSequence { Steps = new[] { new UnityEventSequence.Step { Target = target, Method = method, Argument = argument } } };

        static bool Playing(AudioClip clip) => GlobalBehaviour<AudioManager>.Instance.GetComponentsInChildren<AudioSource>().Any(s => s.clip == clip && s.isPlaying);

        /// <summary>Holds the left button over the yarn grid's cells (100 pixels each, 5 rows) in turn, then lets go.</summary>
        static void Drag(params (int x, int y)[] cells)
        {
            EngineLoop.SetMouseButton(0, true);
            foreach (var (x, y) in cells)
            {
                // Cell (x, y) maps to screen (100x, 100(4 - y)), so row 0 is at the top: (3, 1)
                // becomes (300, 300). Each cell gets one frame while the button is held.
                EngineLoop.SetMousePosition(new Vector2(x * 100, (4 - y) * 100));
                Frames(1);
            }
            EngineLoop.SetMouseButton(0, false);
            Frames(1);
        }

        static void Press()
        {
            // Clicks far off screen so the press hits no cell or card and only advances prompts.
            EngineLoop.SetMousePosition(new Vector2(-1000, -1000));
            EngineLoop.SetMouseButton(0, true);
            Frames(1);
            EngineLoop.SetMouseButton(0, false);
            Frames(1);
        }

        /// <summary>
        /// A list view that instantiates the prefab under the parent, bound through "active" and
        /// "data".
        /// </summary>
        static ListViewComponentRef CardList(Transform parent, GameObject prefab) => With(new ListViewComponentRef(),
            ("Parent", parent), ("Prefab", prefab), ("Bindings", new[] { "active" }), ("ListBindings", new[] { "data" }));

        [Fact]
        public void MemoryCardsCombineIntoScenesUntilTheLastPairAndTheCloseButtonCancels()
        {
            // Named to match the "lamp" argument that the script passes to SetupMemory.
            new GameObject("lamp");
            var canvas = Make("canvas", null, typeof(Canvas)).transform;
            var card = Prefab("card", typeof(CardComponent));
            With(card.GetComponent<CardComponent>(), ("LabelText", Make("label", card.transform, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>()),
                ("AnimatorComponent", Animated(card)));
            var layer = Prefab("layer");
            Animated(layer);

            Card Named(string name) => Asset<Card>(name);
            Card water = Named("water"), seed = Named("seed"), sun = Named("sun"), sprout = Named("sprout"), flower = Named("flower");
            // water + seed makes sprout and plays rain, which adds layer 1; sun + sprout makes
            // flower and plays bloom, which adds layer 2 and removes layer 1.
            var rain = Asset<Scene>("rain", ("Additions", new[] { Asset<SceneLayer>("clouds", ("Layer", 1)) }));
            var bloom = Asset<Scene>("bloom", ("Additions", new[] { Asset<SceneLayer>("petals", ("Layer", 2)) }), ("Removals", new[] { 1 }));
            var memory = Asset<Memory>("memory", ("Cards", new[] { water, seed, sun }), ("Combos", new[]
            {
                new Combo { First = water, Second = seed, Result = sprout, Scene = rain },
                new Combo { First = sun, Second = sprout, Result = flower, Scene = bloom },
            }));

            var boardObject = Make("board", canvas);
            boardObject.SetActive(false);
            var hand = Make("hand", boardObject.transform).transform;
            var slots = Make("slots", boardObject.transform).transform;
            var board = With(boardObject.AddComponent<CardBoard>(), ("CardListRef", CardList(hand, card)), ("BoardCardsRef", CardList(slots, card)));
            board.Memory = memory;
            var scenes = With(Make("scenes", canvas).AddComponent<SceneController>(), ("LayerPrefab", layer));
            var balloon = Make("balloon", canvas, typeof(AnchorUIToWorld));
            balloon.SetActive(false);
            var controller = With(new GameObject("memory").AddComponent<Controller>(),
                ("CardBoardComponent", board), ("SceneControllerComponent", scenes), ("BalloonComponent", balloon));
            board.OnCombo.AddListener(scenes.NextScene);
            board.OnComplete.AddListener(controller.OnCompleted);
            var script = Script("<call target='memory' method='SetupMemory'>lamp</call><eval>V[25]=V[24]+1</eval>", "memory", controller.gameObject);

            // V[24] starts at 1, so a cancel shows up as 0, and the script's V[25]=V[24]+1 then
            // gives 1.
            ConditionParser.Parse("V[24]=1").Evaluate();
            script.Run();
            Frames(2);
            Assert.True(balloon.activeSelf);
            Assert.Equal(new[] { "seed", "sun", "water" }, Names(hand));
            ClickCard(hand, "water");
            Assert.Equal(new[] { "water" }, Names(slots));
            // Cancelling with one card on the board hides the board and the balloon and finishes
            // the call with V[24] at 0.
            controller.OnCancelled();
            Frames(2);
            Assert.True(Holds("V[24]==0 && V[25]==1"));
            Assert.False(boardObject.activeSelf || balloon.activeSelf);

            script.Run();
            Frames(2);
            // water and sun form no combo, so after 60 frames both cards are back in the hand.
            ClickCard(hand, "water");
            ClickCard(hand, "sun");
            Frames(60);
            Assert.Equal(new[] { "seed", "sun", "water" }, Names(hand));

            ClickCard(hand, "water");
            CardView(hand, "seed").OnClick();
            Frames(2);
            // Focusing and blurring slotted cards before the third click must not disturb the
            // pending water + seed combo.
            CardView(slots, "seed").OnFocus();
            CardView(slots, "seed").OnBlur();
            CardView(slots, "water").OnFocus();
            CardView(hand, "sun").OnClick();
            Frames(60);
            // water + seed became sprout: the slots are empty and rain's single layer image is
            // shown.
            Assert.Equal(new[] { "sprout", "sun" }, Names(hand));
            Assert.Empty(Names(slots));
            Assert.Single(scenes.GetComponentsInChildren<Image>());

            ClickCard(hand, "sprout");
            ClickCard(hand, "sun");
            Frames(60);
            // sprout + sun is the last combo, so flower stays in the slot; 240 frames later the
            // game completes with V[24]=1 and V[25]=1+1, the board hidden and every scene layer
            // removed.
            Assert.Equal(new[] { "flower" }, Names(slots));
            Frames(240);
            Assert.True(Holds("V[24]==1 && V[25]==2"));
            Assert.False(boardObject.activeSelf);
            Assert.Empty(scenes.GetComponentsInChildren<Image>());
        }

        [Fact]
        public void TheStorybookPlaysItsScenesAndWaitsForTheChoiceOfEachInteractiveOne()
        {
            var camera = Camera.main.gameObject.AddComponent<CameraFollow>();
            var fountain = new GameObject("fountain");
            // After 90 frames the camera is expected at this position plus (1, 2, -5).
            fountain.transform.position = new Vector3(3, 1, 0);
            var layer = Prefab("layer");
            Animated(layer);
            var book = Prefab("storybook", typeof(Canvas), typeof(CanvasGroup));
            var panel = Make("panel", book.transform, typeof(AnchorUIToWorld));
            With(book.AddComponent<ScenesAnimator>(), ("LayerPrefab", layer), ("RipSound", new AudioClip { name = "rip", length = 1 }),
                ("Anchor", panel.GetComponent<AnchorUIToWorld>()), ("CanvasGroup", book.GetComponent<CanvasGroup>()), ("Parent", panel.transform),
                ("CloseButton", Make("close", panel.transform, typeof(Image)).GetComponent<Image>()), ("TabImage", Make("tab", panel.transform, typeof(Image)).GetComponent<Image>()));
            SceneLayer Layer(int number) => Asset<SceneLayer>("layer" + number, ("Layer", number));
            // meeting runs on its own for 1 s; ball and rain each wait for a choice.
            var group = Asset<SceneGroup>("story", ("Scenes", new[]
            {
                Asset<Scene>("meeting", ("Time", 1f), ("Additions", new[] { Layer(1) })),
                Asset<Scene>("ball", ("HasInteraction", true), ("Additions", new[] { Layer(2) }), ("Removals", new[] { 1 })),
                Asset<Scene>("rain", ("HasInteraction", true), ("Additions", new[] { Layer(3) })),
            }));
            int choices = 0;
            // Counts InteractionBegin events on the static bus; the finally block unsubscribes so
            // the listener does not outlive this case.
            Action<GameEventBus.EventNames, Params> listener = (name, data) => choices += name == GameEventBus.EventNames.InteractionBegin ? 1 : 0;
            GameEventBus.OnEvent += listener;
            try
            {
                RunAddressable(book, ("scenes", group), ("subject", fountain));
                Frames(90);
                Assert.Equal(new Vector3(4, 3, -5), camera.transform.position);
                var played = Object.FindObjectOfType<ScenesAnimator>();
                // The canvas group becomes interactable when the first interactive scene waits for
                // a choice, with the background blur at full weight.
                Assert.True(EngineLoop.StepUntil(() => played.GetComponent<CanvasGroup>().interactable, 5));
                var blur = GlobalBehaviour<Game.Effects.PostProcessing.BackgroundBlurEffect>.Instance.GetComponent<UnityEngine.Rendering.PostProcessing.PostProcessVolume>();
                Assert.True(BDDRunner.Instance.IsInteractible);
                Assert.Equal(1f, blur.weight);
                played.OnClickSelected();
                Frames(30);
                // One InteractionBegin has been counted after the choice, and the blur stays on
                // while the book is open.
                Assert.Equal(1, choices);
                Assert.Equal(1f, blur.weight);

                Frames(150);
                // ball removes layer 1 and adds layer 2, then rain adds layer 3, leaving two
                // animated layers.
                Assert.Equal(2, played.GetComponentsInChildren<DumbImageAnimator>().Length);
                // Closing raises no further InteractionBegin, clears the blur and interactivity,
                // destroys the book and lets the eval set V[25] to 1.
                played.OnClickClose();
                Frames(60);
                Assert.Equal(1, choices);
                Assert.Equal(0f, blur.weight);
                Assert.False(BDDRunner.Instance.IsInteractible);
                Assert.True(played == null && Holds("V[25]==1"));
            }
            finally
            {
                GameEventBus.OnEvent -= listener;
            }
        }

        [Fact]
        public void TheYarnGridShowsItsDemoThenIsSewnThroughItsButtonToTheGoalOrLeft()
        {
            var done = new AudioClip { name = "done", length = 2 };
            var cell = Prefab("cell");
            var start = Prefab("start", typeof(StartController));
            var button = Prefab("button", typeof(Image), typeof(ButtonController));
            With(button.GetComponent<ButtonController>(), ("ButtonImage", button.GetComponent<Image>()),
                ("Images", new ButtonImageDictionary { [ButtonOrientation.Vertical] = null }),
                ("VerticalAnimator", Make("vertical", button.transform, typeof(AnimatorWrapper)).GetComponent<AnimatorWrapper>()),
                ("HorizontalAnimator", Make("horizontal", button.transform, typeof(AnimatorWrapper)).GetComponent<AnimatorWrapper>()));
            var goal = Prefab("goal", typeof(Image), typeof(GoalController));
            With(goal.GetComponent<GoalController>(), ("GoalImage", goal.GetComponent<Image>()), ("GrateSound", new AudioClip { name = "grate", length = 1 }),
                ("GrateBars", new[] { Make("bar", goal.transform, typeof(Animator)).GetComponent<Animator>() }));

            var game = Prefab("yarn", typeof(GridController), typeof(InputsController), typeof(Animator), typeof(TutorialAnimator), typeof(YarnSoundsHandler));
            With(game.GetComponent<TutorialAnimator>(), ("animator", game.GetComponent<Animator>()));
            AudioInfo Sound(AudioClip clip) => With(new AudioInfo(), ("clip", clip));
            var sew = new AudioClip { name = "sew", length = 0.1f };
            With(game.GetComponent<YarnSoundsHandler>(), ("completeSound", Sound(done)), ("sewingSound", Sound(sew)), ("buttonSound", Sound(sew)), ("teleportSound", Sound(sew)));
            var spawner = Make("goal", game.transform, typeof(GoalSpawnHandler));
            var zoom = Make("zoom", spawner.transform, typeof(Image));
            zoom.SetActive(false);
            With(spawner.GetComponent<GoalSpawnHandler>(), ("GoalPrefab", goal), ("ScalingGoalImage", zoom.GetComponent<Image>()));
            var forest = Make("forest", game.transform, typeof(ForestVariantAnimator));
            var leaves = Asset<Spine.Unity.SkeletonDataAsset>("leaves");
            leaves.GetSkeletonData(true).SetAnimationDuration("Leaves_Growing", 1);
            var graphic = Make("leaves", forest.transform, typeof(Spine.Unity.SkeletonGraphic)).GetComponent<Spine.Unity.SkeletonGraphic>();
            graphic.skeletonDataAsset = leaves;
            var background = Make("background", forest.transform, typeof(CanvasGroup)).GetComponent<CanvasGroup>();
            background.alpha = 0;
            With(forest.GetComponent<ForestVariantAnimator>(), ("condition", "S[41]==1"), ("skeletonGraphic", graphic), ("background", background));
            With(game.GetComponent<GridController>(), ("BackgroundParent", Make("cells", game.transform).transform), ("Parent", Make("things", game.transform).transform),
                ("Path", Make("path", game.transform, typeof(Game.UI.Utils.ImageLineRenderer)).GetComponent<Game.UI.Utils.ImageLineRenderer>()),
                ("GoalSpawner", spawner.GetComponent<GoalSpawnHandler>()), ("tutorialAnimator", game), ("CellPrefab", cell), ("StartPrefab", start),
                ("CrossButtonPrefab", button), ("OnOpen", Calling(forest, "PlayAndWait", "FadeIn")), ("OnComplete", Calling(spawner, "ScaleGoal")),
                ("OnClose", Calling(forest, "PlayAndWait", "FadeOut")));
            var text = Make("text", null, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
            With(new GameObject("popup").AddComponent<Game.UI.Dialog.DialogPopup>(), ("TextComponent", text),
                ("ItemsGroup", Make("items", null).GetComponent<RectTransform>()), ("Layout", new GameObject("layout").AddComponent<VerticalLayoutGroup>()));
            var tutorial = Asset<Game.UI.TutorialAsset>("tutorial", ("steps", new[] { With(new Game.UI.TutorialStep(), ("type", Game.UI.TutorialTypes.Box),
                ("payload", "MoveThroughButton"), ("translation", new I2.Loc.LocalizedString { mTerm = "TownSquare/D1/Ball/Ball_tutorial_d002_b003" })) }));
            // A 5×5 grid starting at (4, 4) with one vertical button at (3, 1).
            var grid = Asset<YarnGrid>("grid", ("Width", 5), ("Height", 5), ("StartingPoints", new[] { new Vector2Int(4, 4) }),
                ("Buttons", new[] { new YarnButtonPosition { X = 3, Y = 1, Orientation = ButtonOrientation.Vertical } }));
            // S[41]=1 is the forest's condition, so opening fades its background in and plays
            // Leaves_Growing, whose length was set to 1 s above.
            ConditionParser.Parse("S[41]=1").Evaluate();

            RunAddressable(game, ("grid", grid), ("tutorial", tutorial));
            // The GridService from StateManager that the running minigame moves, used here to
            // watch the demo's head.
            var service = StateManager.Put<GridService>();
            // With a tutorial given, a demo moves the head to (3, 0) within 4 s and the popup
            // waits for a tap.
            Assert.True(EngineLoop.StepUntil(() => service.Head.Equals(new GridStep(3, 0)), 4));
            Assert.Equal("Tap to continue.", text.text);
            var played = Object.FindObjectOfType<ForestVariantAnimator>();
            Assert.Equal(1f, Get<CanvasGroup>(played, "background").alpha);
            Assert.Equal("Leaves_Growing", Get<Spine.Unity.SkeletonGraphic>(played, "skeletonGraphic").AnimationState.GetCurrent(0)?.Animation.Name);
            // The tap starts the game with only the starting cell counted.
            Press();
            Frames(5);
            Assert.Equal(Statuses.Started, service.Status);
            Assert.Equal(1, service.Count);

            // The path grows to (2, 2) at length 5, and the move back to (3, 2) undoes (2, 2) (4).
            // It then crosses the button vertically through (3, 1) and goes on to (3, 0), (2, 0)
            // and (2, 1), for 8 cells.
            Drag((4, 4), (4, 3), (4, 2), (3, 2), (2, 2), (3, 2), (3, 1), (3, 0), (2, 0), (2, 1));
            Assert.Equal(8, service.Count);
            // The drag starts on the head, and reaching (2, 2) completes the grid and plays the
            // done sound.
            Drag((2, 1), (2, 2));
            Assert.Equal(Statuses.Completed, service.Status);
            Assert.True(Playing(done));
            Frames(60);
            // A minute of frames later the scaled goal image is showing, while V[24] stays 0 until
            // the next tap.
            Assert.True(Get<Image>(Object.FindObjectOfType<GoalSpawnHandler>(), "ScalingGoalImage").gameObject.activeSelf && Holds("V[24]==0"));
            Press();
            // The tap ends the minigame with V[24]=1 and V[25]=1, and the forest is destroyed with
            // the instance.
            Frames(120);
            Assert.True(Holds("V[24]==1 && V[25]==1"));
            Assert.True(played == null);

            // With S[41] at 0 and no tutorial there is no demo, and the forest background stays at
            // alpha 0.
            ConditionParser.Parse("S[41]=0").Evaluate();
            RunAddressable(game, ("grid", grid));
            Frames(10);
            service = StateManager.Put<GridService>();
            played = Object.FindObjectOfType<ForestVariantAnimator>();
            Assert.Equal(0f, Get<CanvasGroup>(played, "background").alpha);
            Drag((4, 4), (4, 3));
            Assert.Equal(2, service.Count);
            // Leaving mid-path sets V[24] to 0, and the eval raises V[25] to 2.
            Object.FindObjectOfType<GridController>().Exit();
            Frames(5);
            Assert.True(Holds("V[24]==0 && V[25]==2"));
        }

        [Fact]
        public void TheThreadTakesUnitStepsJumpsTeleportsAndReachesTheGoalOnlyWithEveryButtonCrossed()
        {
            var service = StateManager.Put<GridService>();
            // Button (2, 1) can be crossed either way, (1, 1) only horizontally; stepping on (1,
            // 3) teleports to (4, 3). The path starts at (0, 1).
            service.Init(Asset<YarnGrid>("rules", ("Width", 5), ("Height", 5), ("Buttons", new[]
            {
                new YarnButtonPosition { X = 2, Y = 1, Orientation = ButtonOrientation.Both }, new YarnButtonPosition { X = 1, Y = 1, Orientation = ButtonOrientation.Horizontal },
            }), ("Teleports", new[] { new YarnTeleport { SourceX = 1, SourceY = 3, DestinationX = 4, DestinationY = 3 } })));
            service.Add(new GridStep(0, 1));
            int failures = 0;
            service.OnFailure.Subscribe(step => failures++);
            // Tries one move from the current head and neck and returns the resulting head as
            // "x,y"; a refused move leaves it unchanged.
            string Go(int x, int y)
            {
                service.ComputePotentialStepWithTeleports(new GridStep(x, y), service.Head, service.Neck);
                return service.Head.x + "," + service.Head.y;
            }

            // A diagonal move is refused.
            Assert.Equal("0,1", Go(1, 2));
            Go(0, 2);
            Go(1, 2);
            // (2, 2) is refused here, yet it completes the grid at the end once both buttons have
            // been crossed.
            Assert.Equal("1,2", Go(2, 2));
            // Entering the horizontal-only button (1, 1) vertically is refused.
            Assert.Equal("1,2", Go(1, 1));
            // Stepping up onto (1, 3) moves the head to (4, 3).
            Assert.Equal("4,3", Go(1, 3));
            service.ClearToLastTeleport();
            // After the teleport is cleared, moving onto the previous cell backs up, first to (0,
            // 2) and then to the start.
            Assert.Equal("0,2", Go(0, 2));
            Assert.Equal("0,1", Go(0, 1));
            // A straight move along row 1 jumps over both button cells to (3, 1), and the count of
            // 4 shows that the crossed cells join the path.
            Assert.Equal("3,1", Go(3, 1));
            Assert.Equal(4, service.Count);
            Go(3, 0);
            Go(2, 0);
            Go(1, 0);
            Go(0, 0);
            // (0, 1) is on the path but is not the previous cell, so the head stays.
            Assert.Equal("0,0", Go(0, 1));
            Go(1, 0);
            Go(2, 0);
            // Backing up to (2, 0) leaves 6 cells; (2, 1) may be entered again, vertically this
            // time, because it allows both orientations.
            Assert.Equal("2,1", Go(2, 1));
            Go(2, 2);
            Assert.Equal(Statuses.Completed, service.Status);
            Assert.Equal(8, service.Count);
            // Three OnFailure emissions are expected over the whole sequence.
            Assert.Equal(3, failures);
        }
    }
}
