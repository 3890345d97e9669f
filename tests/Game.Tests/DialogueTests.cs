using System;
using System.Linq;
using Game;
using Game.Effects.Text;
using Game.UI;
using MimeDex.EventSystem;
using MimeDex.Extensions;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>Base of the UI tests: what a scene's UI holds, built as the scenes would, and the player's clicks and presses.</summary>
    public abstract class UiTest : EngineTest
    {
        protected static GameObject Go(string name, Transform parent, params Type[] types)
        {
            // Created with a RectTransform so UI components added later lay out as in a canvas.
            var go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent, false);
            foreach (var type in types)
            {
                go.AddComponent(type);
            }
            return go;
        }

        protected static T Add<T>(string name, Transform parent) where T : Component => Go(name, parent).AddComponent<T>();

        protected static Camera MainCamera()
        {
            // The tag makes Camera.main find it; at z -10 it looks at objects placed at z 0.
            var go = new GameObject("Main Camera") { tag = "MainCamera" };
            go.transform.position = new Vector3(0, 0, -10);
            return go.AddComponent<Camera>();
        }

        /// <summary>A press and release of the left mouse button, and a few frames after.</summary>
        protected static void Press()
        {
            EngineLoop.SetMouseButton(0, true);
            // The button is held for one frame so the press and the release land on different
            // frames; the six frames after let the handlers finish.
            Frames(1);
            EngineLoop.SetMouseButton(0, false);
            Frames(6);
        }

        protected static void Click(Component target, PointerEventData.InputButton button = PointerEventData.InputButton.Left)
            => ExecuteEvents.Execute(target.gameObject, new PointerEventData(null) { button = button }, ExecuteEvents.pointerClickHandler);

        protected static bool Playing(AudioClip clip) => GlobalBehaviour<Game.Audio.AudioManager>.Instance.GetComponentsInChildren<AudioSource>().Any(s => s.clip == clip && s.isPlaying);

        protected static void Sound(object owner, string field, AudioClip clip) => Set(Get<Game.Utilities.AudioInfo>(owner, field), "clip", clip);

        /// <summary>A map event with the page (or pages) given and its bindings.</summary>
        protected static MapEvent Script(string page, params (string name, UnityEngine.Object value)[] bindings)
        {
            var mapEvent = new GameObject("event").AddComponent<MapEvent>();
            // A page is wrapped in <page> unless it already starts with one, so several pages can
            // be passed as they are.
            Set(mapEvent, "script", new TextAsset("<event>" + (page.StartsWith("<page") ? page : "<page>" + page + "</page>") + "</event>"));
            var dictionary = new BindingDictionary();
            foreach (var (name, value) in bindings)
            {
                dictionary[name] = value;
            }
            Set(mapEvent, "bindings", dictionary);
            return mapEvent;
        }

        protected static Game.UI.Dialog.DialogPopup Popup()
        {
            var root = new GameObject("Popup", typeof(RectTransform));
            // Kept inactive while fields are set, so the component's Awake and OnEnable see them
            // filled.
            root.SetActive(false);
            var popup = root.AddComponent<Game.UI.Dialog.DialogPopup>();
            var items = Go("Items", root.transform);
            Set(popup, "TextComponent", Add<TextMeshProUGUI>("Text", root.transform));
            Set(popup, "ItemsGroup", items.transform);
            Set(popup, "ImageComponents", new[] { Add<Image>("Image", items.transform) });
            Set(popup, "ObtainSound", Clip("obtain"));
            Set(popup, "Layout", root.AddComponent<VerticalLayoutGroup>());
            root.SetActive(true);
            return popup;
        }

        protected static AudioClip Clip(string name) => new AudioClip { name = name, length = 1 };

        protected static Sprite Icon() => Sprite.Create(null, new Rect(0, 0, 8, 8), Vector2.zero);

        protected static bool Holds(string condition) => ConditionParser.ParseExpression(condition, false);
    }

    /// <summary>Balloons, choices, narration, popups and notices, as the scripts and the player drive them.</summary>
    public class DialogueTests : UiTest
    {
        static MessageFacade Facade()
        {
            var root = new GameObject("Messages", typeof(RectTransform));
            // Inactive until every field is set, as in Popup.
            root.SetActive(false);
            root.AddComponent<Canvas>();
            var facade = root.AddComponent<MessageFacade>();
            var balloon = Go("Message", root.transform);
            var tab = Add<Image>("Tab", balloon.transform);
            var text = Add<TextMeshProUGUI>("Text", balloon.transform);
            var lettering = text.gameObject.AddComponent<AdvancedScaleLetteringTextAnimation>();
            var controller = balloon.AddComponent<BalloonMessageController>();
            Set(controller, "TextComponent", text.gameObject);
            Set(controller, "Tab", tab.gameObject);
            Set(controller, "TabShadow", Add<Image>("TabShadow", balloon.transform).gameObject);
            balloon.GetComponent<AnchorUIToWorld>().Tab = tab.rectTransform;
            Set(facade, "message", balloon);
            var prefabs = new GameObject("Prefabs");
            // An inactive parent keeps the choice template from running or showing; only its
            // copies are used.
            prefabs.SetActive(false);
            var choice = Go("Choice", prefabs.transform, typeof(Button), typeof(Game.UI.Utils.UISelectableSound));
            Add<TextMeshProUGUI>("Label", choice.transform);
            var choices = Go("Choices", root.transform, typeof(ChoicesController));
            Set(choices.GetComponent<ChoicesController>(), "choicePrefab", choice);
            Set(facade, "choices", choices);
            var narrator = Go("Narrator", root.transform).AddComponent<NarratorController>();
            var line = Add<TextMeshProUGUI>("Line", narrator.transform);
            line.gameObject.AddComponent<AdvancedScaleLetteringTextAnimation>();
            Set(narrator, "textRect", line.rectTransform);
            Set(narrator, "background", Add<Image>("Background", narrator.transform));
            Set(narrator, "group", narrator.gameObject.AddComponent<CanvasGroup>());
            Set(facade, "narrator", narrator.gameObject);
            Set(facade, "canvasGroup", root.AddComponent<CanvasGroup>());
            facade.LetteringRoutine.Steps = new[] { new CoroutineSteps.Step { Component = lettering, MethodName = "Run" } };
            // Cancelling the lettering resets the animation, so the first press shows every letter
            // at once.
            facade.OnCancelLettering.AddListener(lettering.Reset);
            Set(facade.popupAudio, "clip", PopupSound);
            root.SetActive(true);
            return facade;
        }

        static readonly AudioClip PopupSound = Clip("popup");

        static float QuadWidth(TMP_Text text, int character)
        {
            var vertices = text.textInfo.meshInfo[0].vertices;
            // Each character is a quad of four vertices; vertex 2 minus vertex 0 gives its drawn
            // width, 0 while a letter is not yet revealed.
            return vertices[character * 4 + 2].x - vertices[character * 4].x;
        }

        [Fact]
        public void ADialogueShowsItsTextLetterByLetterInABalloonThatFollowsTheSpeaker()
        {
            MainCamera();
            var facade = Facade();
            var lucy = new GameObject("Lucy");
            lucy.transform.position = new Vector3(-2, -2, 0);
            Frames(2);
            // The eval runs only once the dialogue is closed.
            Script("<dialogue speaker='lucy'>Hello there, little one.</dialogue><eval>V[30]=1</eval>", ("lucy", lucy)).Run();
            Frames(3);

            var balloon = facade.Message.GetComponent<BalloonMessageController>();
            var text = balloon.TextMesh;
            Assert.True(facade.IsMessageRunning);
            Assert.True(Playing(PopupSound));
            Assert.Equal("Hello there, little one.", text.text);
            Assert.True(QuadWidth(text, 0) > 0);
            // The last letter is still hidden, so lettering is in progress.
            Assert.Equal(0f, QuadWidth(text, text.text.Length - 1));
            var speakerOnScreen = Camera.main.WorldToScreenPoint(lucy.transform.position);
            var at = balloon.transform.position;
            Assert.True(at.y > speakerOnScreen.y);
            lucy.transform.position += Vector3.right;
            Frames(1);
            // One world unit of speaker movement moves the balloon 108 screen units.
            Assert.Equal(at.x + 108f, balloon.transform.position.x, 1);

            Press();
            // The first press completes the lettering without closing the balloon; V[30] is still
            // unset.
            Assert.Equal(QuadWidth(text, 0), QuadWidth(text, text.text.Length - 1), 3);
            Assert.True(Holds("V[30]==0"));
            // The second press closes it and lets the script reach the eval.
            Press();
            Frames(2);
            Assert.False(facade.IsMessageRunning);
            Assert.True(Holds("V[30]==1"));
        }

        [Fact]
        public void VoiceEffectsChangeTheBalloonUntilReset()
        {
            MainCamera();
            var facade = Facade();
            var effects = new GameObject("effects").AddComponent<Game.UI.Effects.MessageBalloonEffects>();
            var horror = Get<Game.UI.Effects.HorrorSettings>(effects, "horrorSettings");
            horror.PrimaryColor = Color.red;
            horror.SecondaryColor = Color.blue;
            Frames(2);
            var balloon = facade.Message.GetComponent<BalloonMessageController>();
            var text = balloon.TextMesh;
            float size = text.fontSize;
            // The reset between the two dialogues undoes the whisper; the horror call is async, so
            // the script does not wait on it before "run".
            Script("<call target='fx' method='WhisperEffect'/><dialogue>psst</dialogue><call target='fx' method='ResetBalloonEffects'/>" +
                "<call target='fx' method='HorrorEffect' async=''/><dialogue>run</dialogue>", ("fx", effects.gameObject)).Run();
            Frames(3);

            Assert.Equal(size / 2, text.fontSize);
            Assert.Equal(new Color(80f / 255f, 80f / 255f, 80f / 255f), text.color);
            // Whisper effect: half font size, text grey 80 and tab grey 194 out of 255.
            Assert.Equal(new Color(194f / 255f, 194f / 255f, 194f / 255f), balloon.transform.Find("Tab").GetComponent<Image>().color);
            Press();
            Press();
            Frames(12);

            // The horror effect shrinks the text to 0.4 of its size and hides it behind coloured
            // copies.
            Assert.Equal(size * 0.4f, text.fontSize);
            Assert.Equal(0f, text.alpha);
            var copies = text.transform.parent.GetComponentsInChildren<TextHorrorAnimation>();
            Assert.Equal(new[] { Color.blue, Color.red }, copies.Select(c => c.GetComponent<TextMeshProUGUI>().color));
            // Copies shuffle the letters, so they are compared sorted after the monospace tags are
            // removed.
            Assert.All(copies, c => Assert.Equal("nru", string.Concat(c.GetComponent<TextMeshProUGUI>().text.StripMonospace().Trim().OrderBy(ch => ch))));
            Press();
            Frames(2);
            // Closing the dialogue clears the text filters and restores the lettering step to
            // "Run".
            Assert.Empty(balloon.TextOutputFilters);
            Assert.Equal("Run", facade.LetteringRoutine.Steps[0].MethodName);
        }

        [Fact]
        public void AChoiceOffersItsOptionsAndRunsTheOneClicked()
        {
            MainCamera();
            var facade = Facade();
            Frames(2);
            Script("<dialogue>Which way?</dialogue><choice><option id='Left'><eval>V[31]=1</eval></option>" +
                "<option id='Right'><eval>V[31]=2</eval></option><option id='Back' if='S[31]==1'><eval>V[31]=3</eval></option></choice>").Run();
            Frames(3);
            Press();
            // The choices appear only after the question is dismissed; 45 frames cover their
            // showing.
            Frames(45);

            var buttons = facade.Choices.GetComponentsInChildren<Button>();
            Assert.Equal(new[] { "Left", "Right" }, buttons.Select(b => b.GetComponentInChildren<TextMeshProUGUI>().text));
            // Options stack top-down in script order.
            Assert.True(buttons[0].transform.position.y > buttons[1].transform.position.y);
            Click(buttons[1]);
            Frames(5);

            Assert.True(Holds("V[31]==2"));
            Assert.False(facade.Choices.activeSelf);
        }

        [Fact]
        public void NarrationFadesInOverItsBackgroundLetterByLetterAndWaitsForThePlayer()
        {
            var facade = Facade();
            Frames(2);
            // An empty lettering attribute still turns lettering on; colours are given as "r,g,b"
            // or "r,g,b,a".
            Script("<narrator lettering='' color='1,1,0' backgroundColor='0,0,0,0.8'>Long ago, in the woods</narrator><eval>V[32]=1</eval>").Run();
            Frames(36);

            var text = facade.Narrator.GetComponentInChildren<TextMeshProUGUI>();
            Assert.Equal("Long ago, in the woods", text.text);
            Assert.Equal(new Color(1, 1, 0), text.color);
            Assert.Equal(0.8f, facade.Narrator.GetComponentInChildren<Image>().color.a, 3);
            Assert.True(QuadWidth(text, 0) > 0);
            // A late character still has zero width while the line is lettering.
            Assert.Equal(0f, QuadWidth(text, 20));
            Press();
            Assert.Equal(QuadWidth(text, 0), QuadWidth(text, 20), 3);
            Press();
            // After the close, the narration fades out and its object is deactivated.
            Frames(60);
            Assert.Equal(0f, text.alpha);
            Assert.False(facade.Narrator.activeSelf);
            Assert.True(Holds("V[32]==1"));
        }

        [Fact]
        public void ABoxShowsItsTextWithTheObtainedItemAndATutorialBoxShowsTextAlone()
        {
            var popup = Popup();
            var items = Get<RectTransform>(popup, "ItemsGroup").gameObject;
            var image = Get<Image[]>(popup, "ImageComponents")[0];
            var obtain = Get<AudioClip>(popup, "ObtainSound");
            int obtained = 0, hidden = 0;
            // Each sequence gets one step so its firing can be counted.
            Get<UnityEventSequence>(popup, "OnObtainItem").Steps = new[] { new UnityEventSequence.Step() };
            Get<UnityEventSequence>(popup, "OnObtainItem").Steps[0].Event.AddListener(() => obtained++);
            Get<UnityEventSequence>(popup, "OnHide").Steps = new[] { new UnityEventSequence.Step() };
            Get<UnityEventSequence>(popup, "OnHide").Steps[0].Event.AddListener(() => hidden++);
            var key = InventoryDatabase.Instance.Items[0];
            var text = popup.GetComponentInChildren<TextMeshProUGUI>();

            // item='1' shows Items[0]; the text is trimmed.
            Script("<box item='1'>  A rusty key </box><eval>V[33]=1</eval>").Run();
            Frames(2);
            Assert.Equal("A rusty key", text.text);
            Assert.Same(key.Icon, image.sprite);
            Assert.NotNull(image.sprite);
            // The top padding is 120 while an item is shown.
            Assert.Equal(120, Get<VerticalLayoutGroup>(popup, "Layout").padding.top);
            Assert.True(Playing(obtain));
            Press();
            // Closing an item box fires OnObtainItem but not OnHide.
            Assert.Equal((1, 0), (obtained, hidden));
            Assert.False(image.gameObject.activeSelf);
            Assert.True(Holds("V[33]==1"));

            var step = new TutorialStep();
            Set(step, "type", TutorialTypes.Box);
            Set(step, "translation", new I2.Loc.LocalizedString { mTerm = "TownSquare/D1/Ball/Ball_tutorial_d002_b003" });
            popup.StartCoroutine(step.Run());
            Frames(1);
            // A tutorial box shows only the translated text, with the items group hidden, and its
            // close fires OnHide.
            Assert.Equal("Tap to continue.", text.text);
            Assert.False(items.activeSelf);
            Press();
            Assert.Equal((1, 1), (obtained, hidden));
        }

        [Fact]
        public void NoticesSlideInOneAtATimeWithTheirTextAndIcon()
        {
            var panel = Go("Notice", null);
            panel.SetActive(false);
            var controller = panel.AddComponent<Game.UI.Notifications.NotificationController>();
            var group = panel.AddComponent<CanvasGroup>();
            group.alpha = 0;
            Set(controller, "Group", group);
            Set(controller, "Text", Add<TextMeshProUGUI>("Text", panel.transform));
            Set(controller, "Conditionals", new Game.UI.Notifications.NotesDictionary { ["S[3]"] = new I2.Loc.LocalizedString { mTerm = "Scenes/Forest" } });
            var collect = Clip("collect");
            Sound(controller, "collectSound", collect);
            panel.SetActive(true);

            // After these item changes the panel shows the note kept under the "S[3]" condition.
            ConditionParser.Parse("I[2]=1;I[3]=1;I[3]=0").Evaluate();
            Frames(40);
            Assert.Equal("Forest", panel.GetComponentInChildren<TextMeshProUGUI>().text);
            Assert.Equal(1f, group.alpha);
            Assert.True(Playing(collect));
            // The notice fades out fully within 3.6 seconds.
            EngineLoop.StepFor(3.6f);
            Assert.Equal(0f, group.alpha);

            var toast = Go("Toast", null, typeof(TranslationManager));
            Add<Text>("Text", toast.transform);
            var icon = Add<Image>("Icon", toast.transform);
            var sprite = Icon();
            toast.AddComponent<Notifications>().Icons = new[] { new AchievementsBuilder.IconNames { name = "talk" }, new AchievementsBuilder.IconNames { name = "look", sprite = sprite } };
            // Starts off screen at y 101; the toast slides to near 0 and back above 100.
            toast.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 101);
            // The message's first argument selects Icons[1] here, the entry with a sprite.
            Notifications.Send(new Notifications.Message(1, "Enabled"));
            EngineLoop.StepFor(1.5f);
            Assert.Equal("Enabled", toast.GetComponentInChildren<Text>().text);
            Assert.Same(sprite, icon.sprite);
            Assert.True(toast.GetComponent<RectTransform>().anchoredPosition.y < 1);
            EngineLoop.StepFor(4.5f);
            Assert.True(toast.GetComponent<RectTransform>().anchoredPosition.y > 100);
        }

        [Fact]
        public void TheTapPromptFollowsItsSubjectAndAnswersAClickOnIt()
        {
            var camera = MainCamera();
            var tap = new GameObject("Tap");
            tap.AddComponent<CircleCollider2D>().radius = 0.5f;
            var prompt = tap.AddComponent<TapInteractionController>();
            prompt.Suggestion = new GameObject("Hint").AddComponent<TextMeshPro>();
            prompt.Suggestion.alpha = 0;
            prompt.Center = new GameObject("Center").AddComponent<SpriteRenderer>();
            prompt.Center.color = new Color(1, 1, 1, 0);
            prompt.ParticlesRing = new GameObject("Ring").AddComponent<ParticleSystem>();
            prompt.ParticlesSecondary = new GameObject("Sparks").AddComponent<ParticleSystem>();
            prompt.Offset = new Vector2(0, 0.5f);
            var lucy = new GameObject("Lucy");
            int answered = 0;
            Action<GameEventBus.EventNames, Params> listener = (name, data) => answered += name == GameEventBus.EventNames.TapAnswered ? 1 : 0;
            GameEventBus.OnEvent += listener;
            Frames(1);
            Script("<call target='tap' method='PlaceIcon'>lucy</call>", ("tap", tap), ("lucy", lucy)).Run();
            lucy.transform.position = new Vector3(2, 0, 0);
            Frames(40);
            // The prompt sits 1.5 above the subject, more than Offset alone, and follows it after
            // placement.
            Assert.Equal(new Vector3(2, 1.5f, 0), tap.transform.position);
            Assert.Equal(1f, prompt.Center.color.a);
            EngineLoop.SetMousePosition(camera.WorldToScreenPoint(new Vector3(0, 1.5f, 0)));
            Press();
            // A press outside the collider does not answer.
            Assert.Equal(0, answered);
            EngineLoop.StepFor(4.5f);
            // Left unanswered for 4.5 seconds, the hint fades in.
            Assert.True(prompt.Suggestion.alpha > 0);

            EngineLoop.SetMousePosition(camera.WorldToScreenPoint(tap.transform.position));
            Press();
            Assert.Equal(1, answered);
            EngineLoop.StepFor(1f);
            Assert.Equal(0f, prompt.Center.color.a);
            // Once answered, further presses add nothing.
            Press();
            GameEventBus.OnEvent -= listener;
            Assert.Equal(1, answered);
        }

    }
}
