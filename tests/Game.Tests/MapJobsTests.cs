/*
 * Builds small map scenes in code (camera, player, message canvas, clickable characters, joypad
 * icons) and drives them frame by frame through EngineLoop to check how map events react to input.
 * MapSceneTest supplies the builders and the input helpers Click and Tap, which both test classes
 * share; each test assembles only the parts its scenario needs. A scenario moves the simulated
 * mouse or presses an attached InControl device, steps frames, then reads the game variables back
 * through Holds with condition strings such as V[30]==1. Waits are counted in frames, so the frame
 * counts set how far a walk, fade or script has progressed when a check runs.
 */
using Game.Player;
using Game.UI;
using Game.UI.Utils;
using Game.Utilities;
using InControl;
using MimeDex.EventSystem;
using MimeDex.Extensions;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>Base of the tests of the map's jobs: what they build as the scene would hold it.</summary>
    public abstract class MapSceneTest : EngineTest
    {
        /// <summary>
        /// Gives every built object a RectTransform so UI components added to it have a rect to lay
        /// out. Because it is parented, deactivating the parent also hides it.
        /// </summary>
        protected static GameObject Child(GameObject parent, string name)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform);
            go.AddComponent<RectTransform>();
            return go;
        }

        /// <summary>The message canvas: the balloon with its text, the choices with their button template, the narrator.</summary>
        protected static MessageFacade Messages()
        {
            var root = new GameObject("MessageCanvas");
            root.AddComponent<RectTransform>();
            root.AddComponent<Canvas>();
            var facade = root.AddComponent<MessageFacade>();
            var balloon = Child(root, "Balloon");
            // The balloon and the choices start inactive, so the test sees them only after a
            // script has shown them.
            balloon.SetActive(false);
            var controller = balloon.AddComponent<BalloonMessageController>();
            // Set fills fields by their names as strings, so a renamed field in
            // BalloonMessageController must be renamed here as well.
            Set(controller, "TextComponent", Child(balloon, "Text").AddComponent<TextMeshProUGUI>().gameObject);
            Set(controller, "Tab", Child(balloon, "Tab").AddComponent<Image>().gameObject);
            Set(controller, "TabShadow", Child(balloon, "TabShadow").AddComponent<Image>().gameObject);
            // The choice template sits under an inactive root outside the canvas, so it never
            // shows itself. The buttons a test later finds under Choices carry its Label text, Tea
            // then Cake.
            var assets = new GameObject("Assets");
            assets.SetActive(false);
            var template = Child(assets, "Choice");
            template.AddComponent<Button>();
            template.AddComponent<UISelectableSound>();
            Child(template, "Label").AddComponent<TextMeshProUGUI>();
            var choices = Child(root, "Choices");
            choices.SetActive(false);
            Set(choices.AddComponent<ChoicesController>(), "choicePrefab", template);
            Set(facade, "message", balloon);
            Set(facade, "choices", choices);
            Set(facade, "narrator", Child(root, "Narrator"));
            Set(facade, "canvasGroup", root.AddComponent<CanvasGroup>());
            // Gives popupAudio a 0.2-second clip named pop for the facade to play.
            Set(facade.popupAudio, "clip", new AudioClip { name = "pop", length = 0.2f });
            return facade;
        }

        protected static Camera MakeCamera()
        {
            // The MainCamera tag is what Camera.main finds. Placing it at z = -10 keeps characters
            // at z = 0 in front of it for WorldToScreenPoint and mouse picking.
            var go = new GameObject("Main Camera") { tag = "MainCamera" };
            go.transform.position = new Vector3(0, 0, -10);
            return go.AddComponent<Camera>();
        }

        /// <summary>The player: tagged, walking through its agent, turned by its movement controller, led by the mouse.</summary>
        protected static PlayerController Player()
        {
            var lucy = new GameObject("Lucy") { tag = "Player" };
            lucy.AddComponent<PolyNavAgent>();
            lucy.AddComponent<CharacterMovementController>();
            var player = lucy.AddComponent<PlayerController>();
            lucy.AddComponent<PlayerMouseController>();
            return player;
        }

        /// <summary>A character with its event script, its collider and the trigger that the cursor finds.</summary>
        protected static CharacterMouseTrigger Character(string name, Vector2 at, string pages)
        {
            // The MapEvent's pages are parsed from the XML. The collider gives it a clickable
            // shape at its position, and the returned trigger's Parent is that MapEvent, which the
            // joypad test registers.
            var mapEvent = XmlScriptTests.MapEvent(pages);
            mapEvent.name = name;
            mapEvent.transform.position = at;
            mapEvent.gameObject.AddComponent<BoxCollider2D>();
            return mapEvent.gameObject.AddComponent<CharacterMouseTrigger>();
        }

        /// <summary>
        /// Holds button 0, the left mouse button, for one 1/60 s step and releases it on the next,
        /// so the press and the release fall on separate frames.
        /// </summary>
        protected static void Click()
        {
            EngineLoop.SetMouseButton(0, true);
            EngineLoop.Step(1f / 60f);
            EngineLoop.SetMouseButton(0, false);
            EngineLoop.Step(1f / 60f);
        }

        /// <summary>One press of a joypad's control (a new joypad when none is given), which puts the game in joypad mode.</summary>
        protected static InputDevice Tap(InputDevice pad, System.Func<InputDevice, InputControl> control)
        {
            if (pad == null)
            {
                // The input reads the devices from its first use on; the game's persistent parts use it every frame.
                Assert.Equal(IControl.Modes.Mouse, IControl.Mode);
                // The caller keeps the returned pad for later taps. After this first press the
                // mode is no longer Mouse, so a second Tap(null) would fail the assertion above.
                InputManager.AttachDevice(pad = new InputDevice("Pad"));
            }
            // control picks the button from the pad, for example p => p.Action2. It is pressed for
            // one step and released on the next, as in Click.
            control(pad).SetPressed(true);
            EngineLoop.Step(1f / 60f);
            control(pad).SetPressed(false);
            EngineLoop.Step(1f / 60f);
            return pad;
        }

        /// <summary>
        /// Evaluates a condition over the game variables. For example, Holds("V[30]==1") is true
        /// once a script has set V[30] to 1.
        /// </summary>
        protected static bool Holds(string condition) => ConditionParser.ParseExpression(condition, false);

    }

    /// <summary>The player's input on the map: clicks on characters, the joypad's choice of events, the joypad prompt, the replayed script.</summary>
    public class MapInputJobsTests : MapSceneTest
    {
        [Fact]
        public void AClickOnACharacterWalksThePlayerToItAndStartsItsEvent()
        {
            var camera = MakeCamera();
            var player = Player();
            var granny = Character("Granny", new Vector2(3, 1), "<page icon='talk'><eval>V[30]=1</eval></page>");
            // Points the mouse 0.2 above Granny at (3, 1), inside her collider. After two frames
            // she is the selected character and the cursor shows her page's talk icon.
            EngineLoop.SetMousePosition(camera.WorldToScreenPoint(new Vector2(3, 1.2f)));
            Frames(2);
            Assert.Same(granny, SelectedCharacter.current);
            Assert.Equal("talk", GlobalBehaviour<CursorHelper>.Instance.GetCursorSprite().sprite.texture.name);

            Click();
            // Twenty frames after the click the player is still walking, so V[30] is still 0: the
            // page runs only after the walk.
            Frames(20);
            Assert.True(Holds("V[30]==0"), "the event waits for the walk");
            Frames(60);

            // The player stops within 0.15 of granny.Destination, which is not the character's own
            // position.
            Assert.True(Vector2.Distance(granny.Destination, player.transform.position) < 0.15f);
            Assert.True(Holds("V[30]==1"));
        }

        [Fact]
        public void TheJoypadCyclesThroughTheRegisteredEventsAndSubmitStartsTheSelectedOne()
        {
            MakeCamera();
            var player = Player();
            player.gameObject.AddComponent<PlayerJoypadInteractions>();
            var granny = Character("Granny", new Vector2(3, 1), "<page icon='talk'><eval>V[31]=1</eval></page>");
            var cat = Character("Cat", new Vector2(-2, 1), "<page icon='look'><eval>V[31]=2</eval></page>");
            // The icons layer needs its own CanvasGroup, whose alpha reaches 1 once the icons
            // show. It also needs an inactive icon template with an Image and an AnchorUIToWorld
            // to copy for each registered event.
            var canvas = new GameObject("JoypadCanvas");
            canvas.AddComponent<Canvas>();
            var layer = Child(canvas, "Icons");
            var icons = layer.AddComponent<JoypadIconsManager>();
            var assets = new GameObject("Assets");
            assets.SetActive(false);
            var icon = Child(assets, "Icon");
            icon.AddComponent<Image>();
            icon.AddComponent<AnchorUIToWorld>();
            Set(icons, "iconPrefab", icon);
            Set(icons, "canvasGroup", layer.AddComponent<CanvasGroup>());
            var joypad = Global<JoypadStateManager>.Instance;
            joypad.Init();
            // The tap comes before the registrations and puts the game in joypad mode. Action2
            // serves only to make that switch here.
            var pad = Tap(null, p => p.Action2);
            joypad.Register(granny.Parent);
            joypad.Register(cat.Parent);
            // Reads the manager's private map from event to icon image so the test can check each
            // icon's sprite and alpha.
            var shown = Get<System.Collections.Generic.Dictionary<MapEvent, Image>>(icons, "mapEventIcons");
            Frames(40);
            Assert.Equal(1f, icons.GetComponent<CanvasGroup>().alpha);
            Assert.Equal("look", shown[(MapEvent)cat.Parent].sprite.texture.name);
            // Granny, registered first, starts selected at full alpha; Cat's icon is dimmed.
            Assert.True(shown[(MapEvent)granny.Parent].color.a == 1f && shown[(MapEvent)cat.Parent].color.a < 1f);

            // RightTrigger moves the selection to the next registered event, Cat, and swaps which
            // icon is dimmed.
            Tap(pad, p => p.RightTrigger);
            Assert.Same(cat.Parent, joypad.current);
            Assert.True(shown[(MapEvent)granny.Parent].color.a < 1f && shown[(MapEvent)cat.Parent].color.a == 1f);
            // Action1 submits the selection: the player walks to Cat, her page sets V[31] to 2,
            // and the joypad state returns to Idle.
            Tap(pad, p => p.Action1);
            Frames(90);

            Assert.True(Vector2.Distance(cat.Destination, player.transform.position) < 0.15f);
            Assert.True(Holds("V[31]==2"));
            Assert.True(JoypadStateManager.Is(JoypadStates.Idle));
        }

        [Fact]
        public void TheJoypadPromptSwitchesToTheKeyboardWhenThePlayerSaysSo()
        {
            // The EventSystem lets firstButton become the selected object and receive the submit
            // below.
            var events = new GameObject("EventSystem").AddComponent<EventSystem>();
            var prompt = new GameObject("JoypadPrompt");
            var group = prompt.AddComponent<CanvasGroup>();
            group.alpha = 0;
            var keyboard = Child(prompt, "UseKeyboard").AddComponent<Button>();
            var detector = prompt.AddComponent<JoypadDetector>();
            // Answer 1 is wired to the keyboard button, and the test expects that answer to set
            // the mode to Keyboard.
            keyboard.onClick.AddListener(() => detector.SetCurrentAnswer(1));
            Set(detector, "canvasGroup", group);
            Set(detector, "firstButton", keyboard);
            // The game must be in joypad mode before the detector starts, as the next assertion
            // checks.
            Tap(null, p => p.Action1);
            Assert.Equal(IControl.Modes.Joypad, IControl.Mode);

            // After 130 frames the prompt has faded in and selected the keyboard button.
            // Submitting it through ExecuteEvents acts as a pad press on that button.
            detector.StartCoroutine(detector.RunDetector());
            Frames(130);
            Assert.Equal(1f, group.alpha);
            Assert.Same(keyboard.gameObject, events.currentSelectedGameObject);
            ExecuteEvents.Execute(events.currentSelectedGameObject, new BaseEventData(events), ExecuteEvents.submitHandler);
            // Seventy frames let the prompt fade out after the answer; the button stays
            // non-interactable.
            Frames(70);

            Assert.Equal(IControl.Modes.Keyboard, IControl.Mode);
            Assert.Equal(0f, group.alpha);
            Assert.False(keyboard.interactable);
        }

        [Fact]
        public void TheReplayedStepsClickGrannyAnswerHerAndLeaveACheckpoint()
        {
            MakeCamera();
            Messages();
            var player = Player();
            var granny = Character("Granny", new Vector2(3, 1),
                "<page><dialogue>Tea or cake?</dialogue><eval>V[40]=1</eval>" +
                "<choice><when id='Tea'><eval>V[41]=1</eval></when><when id='Cake'><eval>V[41]=2</eval></when></choice></page>");
            // The replay writes a checkpoint save, E2E_granny.save.xml, into the runner's snapshot
            // folder.
            var runner = Global<BDDRunner>.Instance;
            var checkpoint = System.IO.Path.Combine(runner.SnapshotFilesPath, "E2E_granny.save.xml");
            // downs records GetPrimaryButtonDown for each stepped frame, so the test can check
            // that every replayed press is down for only one frame.
            var downs = new System.Collections.Generic.List<bool>();
            try
            {
                runner.Run();
                // Stops after 3600 frames if the runner never finishes, so a stuck replay fails
                // instead of hanging.
                while (runner.Running && downs.Count < 3600)
                {
                    Frames(1);
                    downs.Add(IControl.GetPrimaryButtonDown());
                }

                Assert.False(runner.Running);
                Assert.True(Vector2.Distance(granny.Destination, player.transform.position) < 0.15f);
                // The replay clicked Granny, answered Cake (V[41] == 2) and left V[10] at 1.
                Assert.True(Holds("V[40]==1 && V[41]==2 && V[10]==1"));
                Assert.Contains(true, downs);
                // Starts at 1 so that each entry is compared with the frame before it. Two true
                // entries in a row would mean a press was held over two frames.
                for (int i = 1; i < downs.Count; i++)
                {
                    Assert.False(downs[i] && downs[i - 1], "a press is down for one frame");
                }
                var saved = SaveGame.Load(checkpoint);
                // After this replay, the checkpoint's stored variable at index 96 holds 4.
                Assert.Equal(4, saved.mapData.variables[96]);
            }
            finally
            {
                // The snapshot folder is deleted even when an assertion fails, so a later run
                // starts without this save.
                if (System.IO.Directory.Exists(runner.SnapshotFilesPath))
                {
                    System.IO.Directory.Delete(runner.SnapshotFilesPath, true);
                }
            }
        }
    }

    /// <summary>Map events through the scene's parts: the balloon, the choices, the held item and the components that read the game's variables.</summary>
    public class MapEventJobsTests : MapSceneTest
    {
        [Fact]
        public void ASwitchSetByAScriptTurnsOnTheComponentWhoseConditionReadsIt()
        {
            var door = new GameObject("door");
            var glow = door.AddComponent<Image>();
            var condition = door.AddComponent<ComponentEventCondition>();
            Set(condition, "component", glow);
            // The condition reads S[5]. While S[5] is 0 the Image stays disabled, which the check
            // after two frames confirms.
            Set(condition, "condition", "S[5]==1");
            var mapEvent = XmlScriptTests.MapEvent("<page><eval>S[5]=1</eval></page>");
            Frames(2);
            Assert.False(glow.enabled);

            // Running the page sets S[5] to 1, and within two frames the watched component is
            // enabled.
            mapEvent.Run();
            Frames(2);

            Assert.True(glow.enabled);
        }

        [Fact]
        public void ADialogueWaitsInTheBalloonForTheClickAndTheChosenBranchRuns()
        {
            MakeCamera();
            var messages = Messages();
            var granny = new GameObject("Granny");
            // The tuple binds the speaker name granny to a scene object for the dialogue's speaker
            // attribute.
            var mapEvent = XmlScriptTests.MapEvent(
                "<page><dialogue speaker='granny'>Hello, dear</dialogue><eval>V[20]=1</eval>" +
                "<choice><when id='Tea'><eval>V[21]=1</eval></when><when id='Cake'><eval>V[21]=2</eval></when></choice></page>",
                ("granny", granny));
            Frames(2);

            mapEvent.Run();
            // After 30 frames the balloon shows the line and the script waits there: V[20] stays 0
            // until the click.
            Frames(30);
            var text = messages.Message.GetComponent<BalloonMessageController>().TextMesh;
            Assert.True(messages.IsMessageRunning);
            Assert.True(text.enabled);
            Assert.Equal("Hello, dear", text.text);
            Assert.True(Holds("V[20]==0"));

            Click();
            // The click ends the dialogue. The eval then sets V[20], and the choice builds one
            // button for each when, in order: Tea, then Cake.
            Frames(60);
            Assert.True(Holds("V[20]==1"));
            var buttons = messages.Choices.GetComponentsInChildren<Button>();
            Assert.Equal(new[] { "Tea", "Cake" }, System.Array.ConvertAll(buttons, b => b.GetComponentInChildren<TextMeshProUGUI>().text));

            // A pointer click on the second button, Cake, runs its branch, which sets V[21] to 2,
            // and the choices hide.
            ExecuteEvents.Execute(buttons[1].gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
            Frames(5);

            Assert.True(Holds("V[21]==2"));
            Assert.False(messages.Choices.activeSelf);
            Assert.False(GameStateHandler.IsIdling);
        }

        [Fact]
        public void AHeldItemThePageDoesNotTakeStopsTheRunAndIsReported()
        {
            var mapEvent = XmlScriptTests.MapEvent("<page><eval>V[22]=1</eval></page>");
            bool reported = false;
            // Subscribes before the run and unsubscribes after the frames, so the handler does not
            // outlive this test.
            var subscription = GameEventBus.Subscribe(GameEventBus.EventNames.ItemNotHandled);
            subscription.On(p => reported = true);
            // Item 5 is held when the page starts. The page has no branch for it, so the run stops
            // with V[22] still 0, yet the completion callback still fires and ItemNotHandled is
            // raised.
            GameStateHandler.Instance.SetItem(5);

            bool ended = false;
            mapEvent.Run(() => ended = true);
            Frames(2);
            subscription.Off();

            Assert.True(reported && ended);
            Assert.True(Holds("V[22]==0"));
            Assert.False(GameStateHandler.IsIdling);
        }
    }
}
