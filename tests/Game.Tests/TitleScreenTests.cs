/*
 * Builds the title screen from GameObjects, with one Slot per file name. It writes save files
 * directly through the SaveService strategy, then drives new game, continue, slot select, delete
 * with confirmation and chapter select. The constructor clears the current slot and teleport state
 * so no slot is preselected. TitleScreen wires every reference while its root is inactive, then
 * activates it and lets two frames pass. Assertions read which child panels of each slot are
 * shown, the active scene and the saved files.
 */
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Game.Effects.Cinemachine;
using Game.Gameplay;
using Game.UI.TitleScreen;
using Game.Utilities.View;
using MimeDex.EventSystem;
using MimeDex.Extensions;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>The title screen's save slots: new game, continue, delete and chapter select.</summary>
    public class TitleScreenTests : EngineTest
    {
        TitleScreenController title;
        ViewComponent mainMenu;
        Slot[] slots;
        ConfirmationDialog dialog;

        public TitleScreenTests()
        {
            SaveService.CurrentFile = null;
            TeleportManager.Reset();
        }

        static T Child<T>(string name, Transform parent) where T : Component
        {
            var go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent);
            // The new object already has a RectTransform, so asking for one returns it; other
            // component types are added.
            return go.GetComponent<T>() ?? go.AddComponent<T>();
        }

        /// <summary>
        /// A reference to a view component together with the names of the bindings it exposes.
        /// </summary>
        static ViewComponentRef Ref(ViewComponent component, params string[] bindings)
        {
            var reference = new ViewComponentRef();
            Set(reference, "Component", component);
            Set(reference, "Bindings", bindings);
            return reference;
        }

        static void Write(string file, string scene, params (string kind, int id, int value)[] data)
        {
            var save = new SaveGame { sceneName = scene };
            foreach (var (kind, id, value) in data)
            {
                var map = save.mapData;
                (kind == "V" ? map.variables : kind == "C" ? map.collectibles : map.notes)[id] = value;
            }
            SaveService.GetStrategy().Save(save, file);
        }

        /// <summary>Builds the title screen as its scene holds it, one slot per file, and lets its appear sequence end.</summary>
        void TitleScreen(params string[] files)
        {
            new GameObject("Main Camera", typeof(Camera), typeof(Wiggle)) { tag = "MainCamera" };
            var canvas = new GameObject("Canvas").AddComponent<Canvas>();
            Child<Image>("Cover", canvas.transform).gameObject.AddComponent<BlackCover>();
            var root = new GameObject("Title");
            // While the root is inactive, Unity defers the new components' Awake and OnEnable. The
            // controller and slots therefore first run with every field below already set.
            root.SetActive(false);
            root.AddComponent<GraphicRaycaster>();
            title = root.AddComponent<TitleScreenController>();
            Set(title, "NewGameScene", "Prologue");
            mainMenu = Child<ViewComponent>("Menu", root.transform);
            var relay = Child<SlotsController>("Slots", root.transform);
            slots = files.Select(file =>
            {
                var slot = Child<Slot>(file, relay.transform);
                Set(slot, "ChapterImages", Enumerable.Range(0, 4).Select(i => Child<Image>("Chapter" + i, slot.transform)).ToArray());
                Set(slot, "UnlockedEndings", Enumerable.Range(0, 4).Select(i => Child<Image>("Ending" + i, slot.transform)).ToArray());
                Set(slot, "DeleteButton", Child<RectTransform>("Delete", slot.transform));
                Set(slot, "EmptySlotPanel", Child<RectTransform>("Empty", slot.transform));
                Set(slot, "FilledSlotPanel", Child<RectTransform>("Filled", slot.transform));
                Set(slot, "LocationTextComponent", Child<TextMeshProUGUI>("Location", slot.transform));
                Set(slot, "FileName", file);
                // Selecting any slot reports to the title controller.
                Get<LoadEvent>(slot, "OnSelected").AddListener(title.OnSlotSelect);
                return slot;
            }).ToArray();
            Set(relay, "SlotsRefs", slots.Select(s => Ref(s, "CurrentState", "IsAnimating")).ToArray());
            Set(relay, "BackButton", Ref(Child<ViewComponent>("Back", root.transform), "CurrentState"));
            Set(relay, "JoypadButton", Ref(Child<ViewComponent>("Joypad", root.transform), "CurrentState"));
            Set(title, "MainMenuRef", Ref(mainMenu, "CurrentState"));
            Set(title, "SlotsRef", Ref(relay, "CurrentState", "IsAnimating"));
            dialog = new GameObject("Dialog").AddComponent<ConfirmationDialog>();
            Set(dialog, "Container", new GameObject("Container"));
            root.SetActive(true);
            Frames(2);
        }

        /// <summary>
        /// Looks up a direct child of the slot by name and reports whether it is active.
        /// </summary>
        static bool Shown(Slot slot, string part) => slot.transform.Find(part).gameObject.activeSelf;

        [Fact]
        public void NewGameShowsTheSlotsWithWhatEachHolds()
        {
            Write("slot1.xml", "Forest_2", ("V", 3, 2));
            TitleScreen("slot1.xml", "slot2.xml");
            Assert.True(mainMenu.gameObject.activeSelf);
            Assert.False(slots[0].gameObject.activeSelf);

            title.NewGameButtonPressed();
            Frames(2);

            Assert.False(mainMenu.gameObject.activeSelf);
            Assert.True(slots.All(s => s.gameObject.activeSelf));
            // A slot saved with V[3]=2 in Forest_2 must show its filled panel and the Chapter2
            // image, not Chapter0, with the location "Forest". The missing slot2.xml shows the
            // empty panel.
            Assert.True(Shown(slots[0], "Filled") && !Shown(slots[0], "Empty") && Shown(slots[0], "Chapter2") && !Shown(slots[0], "Chapter0"));
            Assert.Equal("Forest", slots[0].transform.Find("Location").GetComponent<TextMeshProUGUI>().text);
            Assert.True(Shown(slots[1], "Empty") && !Shown(slots[1], "Filled"));
        }

        [Theory]
        [InlineData(null, "Prologue", "V[3]==0")]
        [InlineData("Forest_2", "Forest_2", "V[3]==2 && C[21]==0")]
        [InlineData("", "Prologue", "V[3]==0 && C[21]==1")]
        public void ASlotStartsANewGameOrContinuesItsSave(string savedScene, string scene, string state)
        {
            if (savedScene != null)
            {
                // An empty scene name writes collectible 21 instead of variable 3.
                Write("slot1.xml", savedScene, savedScene == "" ? ("C", 21, 1) : ("V", 3, 2));
            }
            TitleScreen("slot1.xml");
            title.NewGameButtonPressed();
            Frames(2);

            slots[0].OnSelect();
            EngineLoop.StepFor(2f);

            // With no file, a new game starts in Prologue. A Forest_2 save continues there. A file
            // with an empty scene starts Prologue again but keeps collectible 21. In every case
            // slot1.xml becomes the current file.
            Assert.Equal(scene, SceneManager.GetActiveScene().name);
            Assert.Equal("slot1.xml", SaveService.CurrentFile);
            Assert.True(ConditionParser.ParseExpression(state));
        }

        [Fact]
        public void DeletingASlotAsksFirstAndThenEmptiesIt()
        {
            Write("slot1.xml", "Forest_2");
            TitleScreen("slot1.xml");
            title.ContinueButtonPressed();
            Frames(1);

            slots[0].OnDelete();
            Frames(2);
            dialog.OnCancel();
            Frames(2);
            // Cancelling the dialog keeps both the file and the filled panel. Confirming deletes
            // the file and switches the slot to its empty panel.
            Assert.True(SaveGame.Exists("slot1.xml") && Shown(slots[0], "Filled"));

            slots[0].OnDelete();
            Frames(2);
            dialog.OnConfirm();
            Frames(2);
            Assert.False(SaveGame.Exists("slot1.xml"));
            Assert.True(Shown(slots[0], "Empty") && !Shown(slots[0], "Filled"));
        }

        [Fact]
        public void AfterAnEndingAChapterStartReplacesTheSlotKeepingEndingsAndNotes()
        {
            // An empty scene name with collectible 22 and notes 31 and 12 is the slot as the test
            // sets it up after an ending.
            Write("slot1.xml", "", ("C", 22, 1), ("N", 31, 1), ("N", 12, 1));
            var chapter = new SaveGame { sceneName = "Forest_3" };
            chapter.mapData.variables[3] = 1;
            var text = new StringWriter();
            new XmlSerializer(typeof(SaveGame)).Serialize(text, chapter);
            TitleScreen("slot1.xml");
            var window = new GameObject("Chapters").AddComponent<ChapterSelectWindow>();
            var select = slots[0].gameObject.AddComponent<SlotChapterSelect>();
            // Index 0 is null and index 1 holds the serialized Forest_3 save, so Confirm(1) picks
            // that chapter.
            Set(select, "chapters", new[] { null, new TextAsset(text.ToString()) });
            Set(select, "chapterSelectWindow", window);
            Set(select, "chapterSelectButton", new GameObject("Chapter select"));
            Set(select, "joypadButton", new GameObject("Joypad chapter select"));
            title.ContinueButtonPressed();
            Frames(2);
            // For this slot the chapter select button is shown, along with the Ending1 image.
            Assert.True(Get<GameObject>(select, "chapterSelectButton").activeSelf && Shown(slots[0], "Ending1"));

            select.SelectChapter();
            window.Confirm(1);

            // The slot is replaced by the chapter save: Forest_3 with V[3]=1. It keeps collectible
            // 22 and only note 31, and the slot shows Chapter1.
            var save = SaveGame.Load("slot1.xml");
            Assert.Equal("Forest_3", save.sceneName);
            Assert.Equal(1, save.mapData.variables[3]);
            Assert.True(save.HasCollectible(22));
            Assert.Equal(new[] { 31 }, save.mapData.notes.Keys);
            Assert.True(Shown(slots[0], "Chapter1"));

            slots[0].OnDelete();
            Frames(2);
            dialog.OnConfirm();
            Frames(2);
            // Once the slot is deleted, the chapter select button is hidden again.
            Assert.False(Get<GameObject>(select, "chapterSelectButton").activeSelf);
        }
    }
}
