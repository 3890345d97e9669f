/*
 * Assembles the map's menus in code (the inventory panel and its rows, the button that opens it,
 * the combination feedback, the menu buttons and the song buttons) and drives them with clicks,
 * pad presses, drags and scripts. Inventory builds the item menu with its list bindings and
 * sounds, and most tests start from it; Row then finds a row by item ID, including inactive ones.
 * Item counts are set through PlayerState or through script assignments such as I[2]=1, and
 * variables are read back through Holds. Effects are checked on alphas, sprites, anchored
 * positions, scales, cursor sprites and the sounds that Playing reports.
 */
using System.Linq;
using Game.Player;
using Game.UI;
using Game.UI.MapMenu;
using Game.Utilities.View;
using MimeDex.EventSystem;
using MimeDex.Extensions;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>The map's menus: the inventory, its items held, used and combined, the menu buttons, the songs and the cursor.</summary>
    public class MapMenuTests : UiTest
    {
        /// <summary>
        /// Separate clip objects let Playing tell which sound played. Opening and closing both use
        /// OpenSound.
        /// </summary>
        static readonly AudioClip PickSound = Clip("pick"), ReleaseSound = Clip("release"),
            OpenSound = Clip("open");

        /// <summary>The inventory panel with its rows, sounds and the menu button that opens it.</summary>
        static ItemsMapMenu Inventory(out Button toggle)
        {
            var canvas = Go("MapMenu", null, typeof(Canvas));
            // The canvas stays inactive while its fields are wired and is activated at the end, so
            // the menu's components start only after every field is set.
            canvas.SetActive(false);
            var panel = Go("Items", canvas.transform, typeof(CanvasGroup));
            panel.GetComponent<CanvasGroup>().alpha = 0;
            // The row template sits under an inactive root, so it never shows up as a row itself.
            var prefabs = new GameObject("Prefabs");
            prefabs.SetActive(false);
            var row = Go("Row", prefabs.transform, typeof(Image), typeof(Button), typeof(CanvasGroup));
            var view = row.AddComponent<ItemViewComponent>();
            view.Canvas = row.GetComponent<CanvasGroup>();
            view.Amount = Add<TextMeshProUGUI>("Amount", row.transform);
            view.Glow = Add<Image>("Glow", row.transform);
            view.Lock = Go("Lock", row.transform);
            view.Selector = Go("Selector", row.transform);
            view.LabelContainer = Go("Label", row.transform).GetComponent<RectTransform>();
            view.Label = Add<TextMeshProUGUI>("Text", view.LabelContainer);
            var menu = canvas.AddComponent<ItemsMapMenu>();
            menu.ItemsPanel = panel.GetComponent<CanvasGroup>();
            // The list view builds rows from the Row template under Content. Rows for items not
            // held stay inactive, as the first test shows. Bindings and ListBindings name the
            // bound properties as strings, so they must match ItemViewComponent's members.
            menu.ItemList = new ListViewComponentRef();
            Set(menu.ItemList, "Parent", Go("Content", panel.transform).transform);
            Set(menu.ItemList, "Prefab", row);
            Set(menu.ItemList, "Bindings", new[] { "Open" });
            Set(menu.ItemList, "ListBindings", new[] { "ID", "Item", "Amount", "IsUsing" });
            var audio = canvas.AddComponent<ItemsMapMenuAudio>();
            Sound(audio, "pickSound", PickSound);
            Sound(audio, "releaseSound", ReleaseSound);
            Sound(audio, "openSound", OpenSound);
            Sound(audio, "closeSound", OpenSound);
            toggle = Go("ItemsButton", canvas.transform, typeof(Image), typeof(Button)).GetComponent<Button>();
            var button = toggle.gameObject.AddComponent<ItemMenuButton>();
            Set(button, "Menu", menu);
            Set(button, "ButtonImage", toggle.GetComponent<Image>());
            Set(button, "OpenedSprite", Opened);
            // The click is wired by hand, so Click(toggle) reaches HandleClick.
            toggle.onClick.AddListener(button.HandleClick);
            canvas.SetActive(true);
            return menu;
        }

        /// <summary>
        /// Static initialisers run in textual order, so Opened is set before any test calls
        /// Inventory.
        /// </summary>
        static readonly Sprite Opened = Icon();

        /// <summary>
        /// The true argument includes inactive rows, because rows for items not held stay inactive.
        /// First throws when no row has the given ID.
        /// </summary>
        static ItemViewComponent Row(ItemsMapMenu menu, int id) => menu.GetComponentsInChildren<ItemViewComponent>(true).First(r => r.ID == id);

        [Fact]
        public void TheInventoryOpensOnItsButtonAndListsTheItemsHeldAndObtained()
        {
            // Item 1 is set to 2 before the menu exists, so its first row already shows x2.
            Global<PlayerState>.Instance.SetItem(1, 2);
            var menu = Inventory(out var toggle);
            Frames(2);
            var first = Row(menu, 1);
            Assert.True(first.gameObject.activeSelf);
            Assert.Equal("x2", first.Amount.text);
            Assert.False(Row(menu, 2).gameObject.activeSelf);

            Click(toggle);
            Frames(10);
            Assert.True(menu.Open);
            Assert.Equal(1f, menu.ItemsPanel.alpha);
            Assert.Same(Opened, toggle.image.sprite);
            Assert.True(Playing(OpenSound));
            // A script that changes items closes the open menu. Afterwards item 2 has an active
            // row, and item 1, now at 1, shows no amount text.
            Script("<eval>I[2]=1; I[1]=1</eval>").Run();
            Frames(10);
            Assert.False(menu.Open);
            Assert.Equal(0f, menu.ItemsPanel.alpha);
            var second = Row(menu, 2);
            Assert.True(second.gameObject.activeSelf);
            Assert.Equal("", first.Amount.text);

            // Reopening slides the newly obtained row in from the left. One frame in, its x is
            // below -150 while the old row sits at 0; after 60 frames the new row reaches 0, to
            // one decimal place.
            Click(toggle);
            Frames(1);
            Assert.True(second.GetComponent<RectTransform>().anchoredPosition.x < -150);
            Assert.Equal(0f, first.GetComponent<RectTransform>().anchoredPosition.x);
            Frames(60);
            Assert.Equal(0f, second.GetComponent<RectTransform>().anchoredPosition.x, 1);
        }

        [Fact]
        public void AnItemClickedIsHeldOnTheCursorDroppedAndUsedByDraggingItOntoACharacter()
        {
            var camera = MainCamera();
            Global<PlayerState>.Instance.SetItem(1, 1);
            Global<PlayerState>.Instance.SetItem(2, 1);
            var icon = InventoryDatabase.Instance.Items[0].Icon;
            var lucy = new GameObject("Lucy") { tag = "Player" };
            lucy.AddComponent<PolyNavAgent>();
            lucy.AddComponent<CharacterMovementController>();
            lucy.AddComponent<PlayerController>();
            lucy.AddComponent<PlayerRunning>();
            lucy.AddComponent<Game.PlayerMouseController>();
            // The second page runs when V[1] == 2, so using item 2 on the door sets V[34] to 2
            // instead of 1.
            var door = Script("<page><eval>V[34]=1</eval></page><page condition='V[1]==2'><eval>V[34]=2</eval></page>");
            door.transform.position = new Vector3(3, 0, 0);
            door.gameObject.AddComponent<BoxCollider2D>();
            door.gameObject.AddComponent<CharacterMouseTrigger>();
            var menu = Inventory(out var toggle);
            Frames(2);
            Click(toggle);
            Frames(10);
            var key = Row(menu, 1);

            // A left click picks item 1 up: it becomes the held item, its icon shows on cursor
            // sprite 1 at (-32, 32), the row fades to alpha 0 and the pick sound plays.
            Click(key);
            var held = GlobalBehaviour<CursorHelper>.Instance.GetCursorSprite(1);
            Assert.Equal(1, GameStateHandler.Instance.GetItem());
            Assert.Same(icon, held.sprite);
            Assert.True(held.enabled);
            Assert.Equal(new Vector2(-32, 32), held.rectTransform.anchoredPosition);
            Assert.Equal(0f, key.Canvas.alpha);
            Assert.True(Playing(PickSound));
            // A right click on the same row releases the item and plays the release sound.
            Click(key, PointerEventData.InputButton.Right);
            Assert.Equal(0, GameStateHandler.Instance.GetItem());
            Assert.False(held.enabled);
            Assert.True(Playing(ReleaseSound));
            // After 60 frames the item is picked again, and this time a right mouse press, not on
            // the row, drops it.
            Frames(60);
            Click(key);
            EngineLoop.SetMouseButton(1, true);
            Frames(1);
            EngineLoop.SetMouseButton(1, false);
            Assert.Equal(0, GameStateHandler.Instance.GetItem());
            Assert.False(held.enabled);

            var bone = Row(menu, 2);
            // Beginning a drag also holds the item, without any click.
            ExecuteEvents.Execute(bone.gameObject, new PointerEventData(null), ExecuteEvents.beginDragHandler);
            Assert.Equal(2, GameStateHandler.Instance.GetItem());
            EngineLoop.SetMousePosition(camera.WorldToScreenPoint(door.transform.position));
            Frames(2);
            // Ending the drag over the door uses item 2 on it. The player walks there and the
            // second page runs; Lucy stops near (3, -0.5), below the door at (3, 0).
            ExecuteEvents.Execute(bone.gameObject, new PointerEventData(null), ExecuteEvents.endDragHandler);
            Frames(90);
            Assert.True(Holds("V[34]==2"));
            Assert.True(Vector2.Distance(new Vector2(3, -0.5f), lucy.transform.position) < 0.2f);
        }

        [Fact]
        public void RightClickingAnotherItemWhileHoldingOneCombinesThemOrShakesWhenTheyDoNotMatch()
        {
            // Gives one of every database item, so items 1, 2 and 3 each have an active row.
            foreach (var item in InventoryDatabase.Instance.Items)
            {
                Global<PlayerState>.Instance.SetItem(item.ID, 1);
            }
            var popup = Popup();
            var feedback = new GameObject("Combination");
            feedback.SetActive(false);
            var combination = feedback.AddComponent<ItemsCombinationController>();
            // The images are filled by field name; resultImage later shows the icon of the
            // combined item.
            foreach (var field in new[] { "item1Image", "item2Image", "resultImage" })
            {
                Set(combination, field, Add<Image>(field, feedback.transform));
            }
            Set(combination, "animator", feedback.AddComponent<Animator>());
            var failure = Clip("failure");
            Sound(combination, "failureSound", failure);
            var preview = Go("Preview", null).AddComponent<ItemsCombinationPreview>();
            // Activated only after all of its fields are set.
            feedback.SetActive(true);
            var menu = Inventory(out var toggle);
            Frames(20);
            Click(toggle);
            Frames(10);

            // Holding item 3 and right-clicking item 1 is a pair that does not combine. The
            // failure sound plays and the preview moves off zero, then returns to zero within 30
            // frames.
            Click(Row(menu, 3));
            Click(Row(menu, 1), PointerEventData.InputButton.Right);
            Frames(5);
            Assert.True(Playing(failure));
            Assert.NotEqual(Vector2.zero, preview.GetComponent<RectTransform>().anchoredPosition);
            Frames(30);
            Assert.Equal(Vector2.zero, preview.GetComponent<RectTransform>().anchoredPosition);

            // Right-clicking the held item 3 releases it. Holding item 1 and right-clicking item 2
            // then combines them: items 1 and 2 drop to 0 and item 3 goes from 1 to 2.
            Click(Row(menu, 3), PointerEventData.InputButton.Right);
            Click(Row(menu, 1));
            Click(Row(menu, 2), PointerEventData.InputButton.Right);
            Frames(2);
            Assert.Equal(0, GameStateHandler.Instance.GetItem());
            Assert.True(Holds("I[1]==0 && I[2]==0 && I[3]==2"));
            Assert.True(feedback.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Combine"));
            Assert.Same(InventoryDatabase.Instance.Items[2].Icon, Get<Image>(combination, "resultImage").sprite);
            // Stepping 2.6 seconds lets the combination run on until the popup names the result
            // and shows its icon.
            EngineLoop.StepFor(2.6f);
            Assert.Equal("Item1 and Item2 make Item3!", popup.GetComponentInChildren<TMPro.TextMeshProUGUI>().text);
            Assert.Same(InventoryDatabase.Instance.Items[2].Icon, popup.GetComponentInChildren<Image>().sprite);
            // After Press the rows catch up: item 1's row is inactive and item 3 shows x2.
            Press();
            Frames(2);
            Assert.False(Row(menu, 1).gameObject.activeSelf);
            Assert.Equal("x2", Row(menu, 3).Amount.text);
        }

        [Fact]
        public void WithAPadTwoItemsCombineAndTheMenuStateComesBack()
        {
            // Gives items 1 and 2 and sets S[3] through one parsed assignment list. Item 3 is not
            // given, so the combination leaves it at 1.
            ConditionParser.Parse("I[1]=1;I[2]=1;S[3]=1").Evaluate();
            Global<JoypadStateManager>.Instance.Init();
            var menu = Inventory(out var toggle);
            var joypad = menu.gameObject.AddComponent<ItemsMapMenuJoypad>();
            var preview = Go("Preview", menu.transform).AddComponent<ItemsCombinationPreview>();
            Set(preview, "left", Add<Image>("Left", preview.transform));
            Set(preview, "right", Add<Image>("Right", preview.transform));
            Set(joypad, "black", Add<Image>("Black", menu.transform));
            Set(joypad, "itemsCombinationHint", Go("Hint", menu.transform).GetComponent<RectTransform>());
            Set(joypad, "instructions", Go("Instructions", menu.transform).GetComponent<RectTransform>());
            Set(joypad, "itemsCombinationPreview", preview);
            var pad = new InControl.InputDevice("Pad");
            InControl.InputManager.AttachDevice(pad);
            // Pressing Action1 on the new pad switches the game to joypad mode before the menu
            // opens.
            Press(pad.Action1);
            Assert.Equal(IControl.Modes.joypad, IControl.Mode);
            Click(toggle);
            Frames(10);

            // Row 1 becomes the selected UI object, so Action3 acts on it. It holds item 1, shows
            // that icon on the preview's left image and puts the joypad in TransformLeftStick.
            new GameObject("EventSystem").AddComponent<EventSystem>().SetSelectedGameObject(Row(menu, 1).gameObject);
            Press(pad.Action3);
            Assert.True(JoypadStateManager.Is(JoypadStates.TransformLeftStick));
            Assert.Equal(1, GameStateHandler.Instance.GetItem());
            Assert.Same(InventoryDatabase.Instance.Items[0].Icon, Get<Image>(preview, "left").sprite);
            // Clicking item 2 combines the two. The joypad state returns to Menu and the preview
            // hides.
            Click(Row(menu, 2));
            Frames(2);

            Assert.True(Holds("I[1]==0 && I[2]==0 && I[3]==1"));
            Assert.True(JoypadStateManager.Is(JoypadStates.Menu));
            Assert.False(preview.gameObject.activeSelf);
        }

        [Fact]
        public void MenuButtonsShowByTheirConditionsAndTheMenuFadesWhileAScriptRuns()
        {
            var panel = Go("Menu", null, typeof(CanvasGroup));
            // The panel is inactive while its buttons are assigned. On activation each button
            // shows by its Conditional: songs stays hidden while S[40] is 0, and items, with the
            // condition "1", shows.
            panel.SetActive(false);
            var handler = panel.AddComponent<MenuStateHandler>();
            handler.Panel = panel.GetComponent<CanvasGroup>();
            var songs = Go("Songs", panel.transform).transform;
            handler.Buttons = new[]
            {
                new MapMenuButton { Key = "songs", Conditional = "S[40]", Button = (RectTransform)songs },
                new MapMenuButton { Key = "items", Conditional = "1", Button = (RectTransform)Go("Items", panel.transform).transform }
            };
            panel.SetActive(true);
            Assert.False(songs.gameObject.activeSelf);
            Assert.True(handler.Buttons[1].Button.gameObject.activeSelf);

            // The script sets S[40], then tweens box for one second. Forty frames in, the menu is
            // faded out and not interactable; fifty frames later it is back, with the songs button
            // now shown.
            Script("<eval>S[40]=1</eval><tween subject='box' type='move' time='1' ease='1' value='1,0,0'/>", ("box", new GameObject("box"))).Run();
            Frames(40);
            Assert.False(handler.Panel.interactable);
            Assert.Equal(0f, handler.Panel.alpha);
            Frames(50);
            Assert.True(songs.gameObject.activeSelf);
            Assert.True(handler.Panel.interactable);
            Assert.Equal(1f, handler.Panel.alpha);

            // Hiding with animate=songs first scales the songs button above 1.2, then returns it
            // to scale 1 as the panel fades to 0.
            GameEventBus.DispatchEvent(GameEventBus.EventNames.GameMenuSetVisibility, Params.Put("active", false, "animate", "songs"));
            Frames(15);
            Assert.True(songs.localScale.x > 1.2f);
            Frames(30);
            Assert.Equal(0f, handler.Panel.alpha);
            Assert.Equal(1f, songs.localScale.x, 3);
        }

        [Fact]
        public void ASongButtonSelectsItsSongAndTheSongTransformChangesItsIcon()
        {
            var root = new GameObject("SongPlayer");
            root.SetActive(false);
            var player = root.AddComponent<SongPlayerMenu>();
            Sound(player, "selectSound", PickSound);
            Sprite before = Icon(), after = Icon();
            // Four buttons for songs 1 to 4, so Buttons[1] is song 2. Each icon comes from
            // ConditionalIcons: before has no condition, after needs S[41].
            player.Buttons = Enumerable.Range(1, 4).Select(song =>
            {
                var go = Go("Song" + song, root.transform, typeof(Image), typeof(Button), typeof(SongMenuButtonAnimator));
                var button = go.AddComponent<SongMenuButton>();
                Set(button, "SongIndex", song);
                Set(button, "Button", go.GetComponent<Button>());
                Set(button, "Background", Go("Background", go.transform));
                Set(button, "IconsToUpdate", new[] { Add<Image>("Icon", go.transform) });
                Set(button, "ConditionalIcons", new[] { new ConditionalSongMenu { Sprite = before }, new ConditionalSongMenu { Sprite = after, Condition = "S[41]" } });
                Set(go.GetComponent<SongMenuButtonAnimator>(), "Black", go.GetComponent<Image>());
                Sound(go.GetComponent<SongMenuButtonAnimator>(), "Clip", PickSound);
                Set(go.GetComponent<SongMenuButtonAnimator>(), "Animation", new GameObject("Unlock", typeof(RectTransform), typeof(Animator)));
                go.GetComponent<Button>().onClick.AddListener(() => player.PlaySong(song));
                return button;
            }).ToArray();
            root.SetActive(true);
            var second = player.Buttons[1];
            // Index 1 is the Icon child; index 0 is the button's own Image.
            Assert.Same(before, second.GetComponentsInChildren<Image>()[1].sprite);

            var cursor = GlobalBehaviour<CursorHelper>.Instance;
            // Selecting song 2 sets V[2] to 2, switches the cursor to the song sprite, shows the
            // background and dims the other buttons to alpha 0.2. A second click clears all of
            // this.
            Click(second.GetComponent<Button>());
            Assert.True(Holds("V[2]==2"));
            Assert.Equal("song", cursor.GetCursorSprite().sprite.name);
            Assert.True(second.transform.Find("Background").gameObject.activeSelf);
            Assert.Equal(0.2f, player.Buttons[0].GetComponent<Image>().color.a);
            Assert.True(Playing(PickSound));
            Click(second.GetComponent<Button>());
            Assert.True(Holds("V[2]==0"));
            Assert.Equal("default", cursor.GetCursorSprite().sprite.name);
            Assert.False(second.transform.Find("Background").gameObject.activeSelf);
            Assert.Equal(1f, player.Buttons[0].GetComponent<Image>().color.a);

            Script("<eval>S[41]=1</eval>").Run();
            // With S[41] set, SongID 1 animates Buttons[1], the button for song 2: after one
            // second its background shows and its Image is at alpha 0.7.
            GameEventBus.DispatchEvent(GameEventBus.EventNames.SongTransformed, Params.Put("SongID", 1));
            EngineLoop.StepFor(1f);
            Assert.True(second.transform.Find("Background").gameObject.activeSelf);
            Assert.Equal(0.7f, second.GetComponent<Image>().color.a, 2);
            // Five more seconds end the animation. Only that button's icon becomes after, its
            // background hides and no Unlock copy remains under it.
            EngineLoop.StepFor(5f);
            Assert.Same(after, second.GetComponentsInChildren<Image>()[1].sprite);
            Assert.Same(before, player.Buttons[0].GetComponentsInChildren<Image>()[1].sprite);
            Assert.False(second.transform.Find("Background").gameObject.activeSelf);
            Assert.Null(second.transform.Find("Unlock(Clone)"));
        }

        [Fact]
        public void TheCursorFollowsTheMouseHidesOnCommandAndBecomesTheSongCursor()
        {
            MainCamera();
            var cursor = GlobalBehaviour<CursorHelper>.Instance;
            // The listener is built before the song cursor so it can be hovered later; its second
            // page runs only when V[2] == 2.
            var listener = MapEventAccepting("V[2]==2");
            EngineLoop.SetMousePosition(new Vector2(300, 200));
            Frames(30);
            Assert.Equal(new Vector2(300, 200), cursor.CursorElement.anchoredPosition);
            Assert.Equal(1f, cursor.CanvasGroup.alpha);
            // A bare cursor tag hides the cursor, and reset and visible bring it back.
            Script("<cursor/>").Run();
            Frames(2);
            Assert.Equal(0f, cursor.CanvasGroup.alpha);
            Script("<cursor reset='' visible=''/>").Run();
            Frames(30);
            Assert.Equal(1f, cursor.CanvasGroup.alpha);

            ConditionParser.Parse("V[2]=2").Evaluate();
            GameEventBus.DispatchEvent(GameEventBus.EventNames.SONG_CURSOR_SHOW, Params.Put("id", 2));
            // While the song cursor is shown, SetCursor("talk") does not replace the song sprite.
            cursor.SetCursor("talk");
            Frames(30);
            var saturation = cursor.transform.Find("Saturation");
            var shader = saturation.GetComponent<IShaderOptionsHelper>();
            Assert.Equal("song", cursor.GetCursorSprite().sprite.name);
            Assert.True(saturation.GetComponent<Image>().enabled);
            Assert.Equal(0f, shader.GetFloat("_Saturation"));
            Assert.Equal(0f, shader.GetFloat("_Radius"));
            // Hovering the listener widens the saturation radius from 0 to 0.12.
            EngineLoop.SetMousePosition(Camera.main.WorldToScreenPoint(listener.transform.position));
            Frames(20);
            Assert.Equal(0.12f, shader.GetFloat("_Radius"), 3);

            // Hiding the song cursor unlocks it, disables the saturation image and restores the
            // default sprite.
            GameEventBus.DispatchEvent(GameEventBus.EventNames.SONG_CURSOR_HIDE);
            Frames(40);
            Assert.False(cursor.IsLocked);
            Assert.False(saturation.GetComponent<Image>().enabled);
            Assert.Equal("default", cursor.GetCursorSprite().sprite.name);
        }

        /// <summary>
        /// Places a two-page event at (3, 0) with a collider and a mouse trigger so the cursor can
        /// hover it.
        /// </summary>
        static MapEvent MapEventAccepting(string condition)
        {
            var listener = Script("<page><eval>V[35]=1</eval></page><page condition='" + condition + "'><eval>V[35]=2</eval></page>");
            listener.transform.position = new Vector3(3, 0, 0);
            listener.gameObject.AddComponent<BoxCollider2D>();
            listener.gameObject.AddComponent<CharacterMouseTrigger>();
            return listener;
        }
    }
}
