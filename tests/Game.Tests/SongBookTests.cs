/*
 * Assembles a song book from plain GameObjects and tests it. Three flippable pages sit under a
 * SongMenuInteractions, and a SongMenu's open and close events are chained to it. The tests cover
 * opening, turning to a song, the note-unlock showcase, and the collectibles gallery with its
 * lightbox. MakeBook must run first in each test, because it frees the SongMenuService and
 * rebuilds the menu and pages the fields point to. Assertions read the service's Status and
 * IsTransitioning and the shared log, where book and menu listeners record closing and playing.
 */
using System.Linq;
using Game.UI.SongMenu;
using Game.Utilities.StateX;
using Game.Utilities.View;
using MimeDex.EventSystem;
using MimeDex.Extensions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>The song book: opening it, turning to a song's page, the unlocked-note showcase, the collectibles and their lightbox.</summary>
    public class SongBookTests : MenuTest
    {
        SongMenu menu;
        SongMenuInteractions pages;

        /// <summary>
        /// Fetched from StateManager on every access, so each read sees the service MakeBook left
        /// registered.
        /// </summary>
        SongMenuService Service => StateManager.Put<SongMenuService>();

        /// <summary>
        /// Each page has a Flippable rect holding front and back images, and three note rects.
        /// Flipped judges a page turned when its back image is shown and its front is hidden.
        /// </summary>
        static BookFlipAnimator Page(Transform parent, int index)
        {
            var go = new GameObject("Page" + index, typeof(RectTransform));
            go.transform.SetParent(parent);
            var flippable = new GameObject("Flippable", typeof(RectTransform)).GetComponent<RectTransform>();
            flippable.SetParent(go.transform);
            var page = go.AddComponent<BookFlipAnimator>();
            page.Flippable = flippable;
            page.FrontImage = new GameObject("Front").AddComponent<Image>();
            page.BackImage = new GameObject("Back").AddComponent<Image>();
            page.FrontImage.transform.SetParent(flippable);
            page.BackImage.transform.SetParent(flippable);
            page.Button = flippable;
            page.Notes = Enumerable.Range(0, 3).Select(n => new GameObject("Note" + n, typeof(RectTransform)).GetComponent<RectTransform>()).ToArray();
            page.FlippableIndex = index;
            return page;
        }

        void MakeBook()
        {
            // The service is freed first so no status from an earlier book carries over.
            StateManager.Free<SongMenuService>();
            Global<JoypadStateManager>.Instance.Init();
            var book = new GameObject("SongBook");
            var blocker = new GameObject("Blocker");
            blocker.transform.SetParent(book.transform);
            // The book starts inactive. menu.OnOpen first activates it and then calls
            // pages.OnOpenMenu, which matches the order the listeners are added.
            book.SetActive(false);
            pages = book.AddComponent<SongMenuInteractions>();
            pages.UIBlocker = blocker;
            pages.Flippables = Enumerable.Range(0, 3).Select(i => Page(book.transform, i)).ToArray();
            pages.OnAfterClose.AddListener(() => log.Add("after close"));
            pages.OnPlaySong.AddListener(id => log.Add("play " + id));
            menu = new GameObject("Menu").AddComponent<SongMenu>();
            menu.Menu = pages;
            menu.OnOpen.AddListener(() => book.SetActive(true));
            menu.OnOpen.AddListener(pages.OnOpenMenu);
            menu.OnClose.AddListener(() => log.Add("closed"));
            // Added after the log listener, so closing logs "after close" before the menu's own
            // "closed".
            pages.OnAfterClose.AddListener(menu.CloseMenu);
            Frames(1);
        }

        static bool Flipped(BookFlipAnimator page) => page.BackImage.gameObject.activeSelf && !page.FrontImage.gameObject.activeSelf;

        [Fact]
        public void TheBookOpensTurnsToTheChosenSongAndClosesOnCancel()
        {
            MakeBook();
            var inputs = menu.gameObject.AddComponent<SongMenuInputs>();
            inputs.Open();
            Frames(2);
            Assert.True(pages.gameObject.activeSelf && pages.Interactible);
            Assert.True(GameStateHandler.Is(GAMESTATES.ONMENU));

            pages.OnSongShow(1);
            Frames(40);
            // Showing song 1 turns pages 0 and 1 and leaves page 2 unturned. Showing song 0
            // afterwards turns page 1 back.
            Assert.True(Flipped(pages.Flippables[0]) && Flipped(pages.Flippables[1]));
            Assert.False(Flipped(pages.Flippables[2]));

            pages.OnSongShow(0);
            Frames(40);
            Assert.True(Flipped(pages.Flippables[0]) && !Flipped(pages.Flippables[1]));

            Cancel();
            Frames(40);
            // Cancel turns every page back and closes them, runs both close events once, and
            // leaves the status Closed.
            Assert.All(pages.Flippables, p => Assert.False(Flipped(p) || p.IsOpen));
            Assert.Equal(new[] { "after close", "closed" }, log);
            Assert.Equal(SongMenuStatus.Closed, Service.Status.Value);
            Assert.False(GameStateHandler.IsIdling);

            inputs.Open();
            Frames(2);
            pages.OnSongPlay(2);
            Frames(2);
            Assert.Equal("play 2", log.Last());

            // A full close and reopen must bring the status back to Open.
            Cancel();
            Frames(40);
            inputs.Open();
            Frames(2);
            Assert.Equal(SongMenuStatus.Open, Service.Status.Value);
        }

        [Fact]
        public void AnUnlockedNoteIsShownOnItsSongPage()
        {
            MakeBook();
            var events = Listen();
            // Unlocking note ID 13 opens the book by itself. The test expects this to land on page
            // 1, note 2.
            GameEventBus.DispatchEvent(GameEventBus.EventNames.UNLOCK_NOTE, Params.Put("ID", 13));
            Frames(2);
            var note = pages.Flippables[1].Notes[2];
            Assert.True(pages.gameObject.activeSelf);
            // The note starts at zero scale. After 100 frames it is partway grown and page 1 is
            // turned; after 200 frames it is at full scale.
            Assert.Equal(Vector3.zero, note.localScale);
            Frames(100);
            Assert.True(Flipped(pages.Flippables[1]) && !Flipped(pages.Flippables[2]));
            Assert.True(note.localScale.x > 0.2f && note.localScale.x < 1f);
            Frames(100);
            Assert.Equal(Vector3.one, note.localScale);
            // Exactly one NOTE_UNLOCKED_FLIP event is expected, carrying songID 1 and noteID 2.
            // The book then closes itself, logging both close entries.
            var unlocked = events.Where(e => e.name == GameEventBus.EventNames.NOTE_UNLOCKED_FLIP).Select(e => e.data);
            Assert.Equal(1, unlocked.Single().Get<int>("songID"));
            Assert.Equal(2, unlocked.Single().Get<int>("noteID"));
            Assert.Equal(new[] { "after close", "closed" }, log);
        }

        /// <summary>
        /// A list that instantiates the given tile under a new parent with the given name. It binds
        /// Open on each tile and ID and IsCollected from the list.
        /// </summary>
        static ListViewComponentRef List(GameObject tile, string name)
        {
            var list = new ListViewComponentRef();
            Set(list, "Parent", new GameObject(name).transform);
            Set(list, "Prefab", tile);
            Set(list, "Bindings", new[] { "Open" });
            Set(list, "ListBindings", new[] { "ID", "IsCollected" });
            return list;
        }

        [Fact]
        public void ACollectedCollectibleOpensInTheLightboxWithItsDescription()
        {
            // Collectible 3 is marked collected before the book is built.
            ConditionParser.Parse("C[3]=1").Evaluate();
            MakeBook();
            var assets = new GameObject("Assets");
            // The tile template sits under an inactive object so the template itself stays
            // inactive.
            assets.SetActive(false);
            var tile = new GameObject("Tile");
            tile.transform.SetParent(assets.transform);
            var tileView = tile.AddComponent<CollectibleViewComponent>();
            Set(tileView, "Button", tile.AddComponent<Button>());
            Set(tileView, "Icon", tile.AddComponent<Image>());
            var lightbox = new GameObject("Lightbox").AddComponent<LightboxViewComponent>();
            var description = new GameObject("Description").AddComponent<TextMeshProUGUI>();
            Set(lightbox, "Icon", lightbox.gameObject.AddComponent<Image>());
            Set(lightbox, "Description", description);
            Set(lightbox, "OnAppear", Logged("appear"));
            Set(lightbox, "OnDisappear", Logged("disappear"));
            var go = new GameObject("Collectibles");
            // The gallery's object stays inactive until all its references are assigned, so its
            // start-up sees them.
            go.SetActive(false);
            var gallery = go.AddComponent<CollectiblesController>();
            gallery.CollectibleComponentRef = List(tile, "Grid");
            gallery.SpecialCollectibleComponentRef = List(tile, "Endings");
            gallery.CollectiblePreviewComponentRef = List(tile, "Preview");
            gallery.LightboxComponentRef = Ref(lightbox, "Selected");
            gallery.OnOpenSequence = Logged("gallery");
            go.SetActive(true);
            menu.gameObject.AddComponent<SongMenuInputs>().Open();
            Frames(2);

            gallery.Open();
            Frames(20);
            Assert.Equal(SongMenuStatus.Collectibles, Service.Status.Value);
            var tiles = Enumerable.Range(0, gallery.CollectibleComponentRef.Count).Select(i => (CollectibleViewComponent)gallery.CollectibleComponentRef[i]).ToList();
            Assert.Equal(20, tiles.Count);
            Assert.Equal(4, gallery.SpecialCollectibleComponentRef.Count);
            // Of 20 tiles, only the one with ID 3 is both clickable and showing its icon. The
            // endings list holds 4 entries.
            Assert.Equal(new[] { 3 }, tiles.Where(t => t.GetComponent<Button>().interactable && t.GetComponent<Image>().enabled).Select(t => t.ID));

            // tiles[2] is the collected tile. Selecting it moves the status to Lightbox with the
            // description "Collectible3/Description".
            tiles[2].Select();
            Frames(20);
            Assert.Equal(SongMenuStatus.Lightbox, Service.Status.Value);
            Assert.Equal("Collectible3/Description", description.text);
            Assert.False(Service.IsTransitioning.Value);

            lightbox.Close();
            Frames(20);
            Cancel();
            Frames(20);
            Assert.Equal(SongMenuStatus.Open, Service.Status.Value);
            // Closing the lightbox and then cancelling returns the status to Open. The gallery,
            // appear and disappear events each ran once, and no transition is left pending.
            Assert.Equal(new[] { "gallery", "appear", "disappear" }, log);
            Assert.False(Service.IsTransitioning.Value);
        }
    }
}
