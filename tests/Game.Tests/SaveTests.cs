/*
 * Runs the save system end to end inside the engine harness. Each test enters a scene through
 * TeleportManager and changes game state through ConditionParser and PlayerState. It then saves,
 * loads or travels, steps frames or engine time, and checks the active scene, the game state, the
 * player and the slot files. OnLoad supplies each scene's contents on demand, and Dispose detaches
 * those handlers. The constructor clears the current slot and the teleport state, so every test
 * starts with no slot selected and no leftover teleport parameters.
 */
using System;
using System.Collections.Generic;
using Game.Gameplay;
using Game.Utilities;
using MimeDex.EventSystem;
using MimeDex.Extensions;
using Steamworks;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>Saving to a slot, loading it back, the autosave, the ending save, and travelling between scenes.</summary>
    public class SaveTests : EngineTest
    {
        /// <summary>
        /// Every sceneLoaded handler added by OnLoad is kept here so Dispose can remove it.
        /// SceneManager.sceneLoaded is a static event, so a handler left attached would keep
        /// building objects when later tests load the same scene name.
        /// </summary>
        readonly List<Action<Scene, LoadSceneMode>> builders = new List<Action<Scene, LoadSceneMode>>();

        public SaveTests()
        {
            // With no current file, the ending test expects SaveAndReset to write nothing until a
            // slot is set.
            SaveService.CurrentFile = null;
            TeleportManager.Reset();
        }

        public override void Dispose()
        {
            builders.ForEach(b => SceneManager.sceneLoaded -= b);
            base.Dispose();
        }

        /// <summary>Builds what the named scene holds when it loads.</summary>
        void OnLoad(string scene, Action build)
        {
            // The handler matches the scene by name, so it runs on every load of that scene,
            // reloads included. In the first test, loading TitleScreen builds nothing. Loading
            // Forest_2 again from the save builds a fresh player, so the position checked later
            // can only come from the save.
            Action<Scene, LoadSceneMode> builder = (s, mode) =>
            {
                if (s.name == scene)
                {
                    build();
                }
            };
            builders.Add(builder);
            SceneManager.sceneLoaded += builder;
        }

        /// <summary>
        /// Builds a player tagged "Player" with a child "Sprite" that has an Animator. The tests
        /// read these back through Globals.Player and Globals.PlayerSprite. The sprite's negative
        /// localScale.x is what the save test uses to record facing.
        /// </summary>
        static GameObject Player(Vector3 position)
        {
            var player = new GameObject("Lucy") { tag = "Player" };
            player.transform.position = position;
            var sprite = new GameObject("Sprite");
            sprite.transform.SetParent(player.transform);
            sprite.AddComponent<Animator>();
            return player;
        }

        [Fact]
        public void AGameSavedToASlotLoadsBackAsItWas()
        {
            OnLoad("Forest_2", () => Player(Vector3.zero));
            TeleportManager.Teleport("Forest_2", null, GAMESTATES.Normal);
            // Two frames let the scene load and the OnLoad builder create the player before
            // Globals.Player is read.
            Frames(2);
            var player = Globals.Player;
            player.transform.position = new Vector3(3, -2, 0);
            Globals.PlayerSprite.transform.localScale = new Vector3(-1, 1, 1);
            // These three values and the item count are read back together after the reload.
            ConditionParser.Parse("V[3]=2; S[458]=1; C[22]=1").Evaluate();
            Global<PlayerState>.Instance.SetItem(5, 2);
            var events = new List<string>();
            // Both handlers record the file name they receive. After one save the log must read
            // exactly start then done for slot1.xml, with no repeats.
            Action<string> started = f => events.Add("start " + f), completed = f => events.Add("done " + f);
            SaveService.OnSaveStart += started;
            SaveService.OnSaveComplete += completed;
            SaveService.CurrentFile = "slot1.xml";
            SaveSyncManager.Save();
            Frames(2);
            // Detached before loading, so the load path cannot add entries to the list.
            SaveService.OnSaveStart -= started;
            SaveService.OnSaveComplete -= completed;

            // Player and game state are reset and the title scene is loaded. Whatever the
            // following asserts find can then only come from slot1.xml.
            Global<PlayerState>.Instance.Reset();
            Global<GameStateHandler>.Instance.Reset();
            SceneManager.LoadScene("TitleScreen");
            Frames(1);
            Assert.True(SaveGame.Exists("slot1.xml"));
            // With playerShow true, two frames later the test expects Forest_2 active, position
            // (3,-2,0), a flipped sprite and a justLoaded parameter.
            SaveGame.Load("slot1.xml").ApplySave(playerShow: true);
            Frames(2);

            Assert.Equal(new[] { "start slot1.xml", "done slot1.xml" }, events);
            Assert.Equal("Forest_2", SceneManager.GetActiveScene().name);
            Assert.True(ConditionParser.ParseExpression("V[3]==2 && S[458]==1 && C[22]==1 && I[5]==2"));
            Assert.Equal(new Vector3(3, -2, 0), Globals.Player.transform.position);
            Assert.True(Globals.PlayerSprite.transform.localScale.x < 0);
            Assert.True(TeleportManager.HasParam("justLoaded"));
            // After loading a save the state is LOADING, while the plain teleport in the next test
            // ends in Normal.
            Assert.Equal(GAMESTATES.LOADING, GameStateHandler.Instance.State);
        }

        [Fact]
        public void ATeleportLoadsTheSceneWithItsParameters()
        {
            OnLoad("Barn", () => Player(Vector3.zero));
            // Params.Put takes alternating keys and values, so this passes spawnPoint "Door" and
            // spawnPosition (4,1).
            TeleportManager.Teleport("Barn", Params.Put("spawnPoint", "Door", "spawnPosition", new Vector2(4, 1)), GAMESTATES.Normal);
            // The state changes to TRANSITION at once, before any frame has run.
            Assert.Equal(GAMESTATES.TRANSITION, GameStateHandler.Instance.State);
            Frames(2);

            Assert.Equal("Barn", SceneManager.GetActiveScene().name);
            Assert.Equal("Door", TeleportManager.Param<string>("spawnPoint"));
            Assert.False(TeleportManager.HasParam("justLoaded"));
            // The Vector2 spawnPosition (4,1) ends up as player position (4,1,0).
            Assert.Equal(new Vector3(4, 1, 0), Globals.Player.transform.position);
            Assert.Equal(GAMESTATES.Normal, GameStateHandler.Instance.State);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void AMapScenePlaysAfterTheCoverFadesUnlessToldToStayBlack(bool stayBlack)
        {
            Image image = null;
            OnLoad("Forest_1", () =>
            {
                var canvas = new GameObject("Canvas").AddComponent<Canvas>();
                var cover = new GameObject("Cover");
                cover.transform.SetParent(canvas.transform);
                image = cover.AddComponent<Image>();
                cover.AddComponent<BlackCover>().FadeInDelay = 0.2f;
                new GameObject("Loaded").AddComponent<GameLoadedHelper>();
            });
            // This two-argument call passes no game state. The test still expects LOADING while
            // the cover is up and Normal once it has faded.
            TeleportManager.Teleport("Forest_1", stayBlack ? Params.Put("stayBlack", true) : null);
            Frames(3);
            // Three frames in, the 0.2 s FadeInDelay has not run out, so the cover is still
            // opaque.
            Assert.Equal(1f, image.color.a);
            Assert.Equal(GAMESTATES.LOADING, GameStateHandler.Instance.State);

            EngineLoop.StepFor(1f);

            // A second later the cover is clear in the plain case and still black when stayBlack
            // is set. The state reaches Normal either way.
            Assert.Equal(stayBlack ? 1f : 0f, image.color.a);
            Assert.Equal(GAMESTATES.Normal, GameStateHandler.Instance.State);
        }

        [Fact]
        public void WithNoDelayTheCoverStillFadesInFromBlack()
        {
            Image image = null;
            OnLoad("Forest_1", () =>
            {
                image = new GameObject("Cover").AddComponent<Image>();
                image.transform.SetParent(new GameObject("Canvas").AddComponent<Canvas>().transform);
                image.gameObject.AddComponent<BlackCover>();
                new GameObject("Loaded").AddComponent<GameLoadedHelper>();
            });
            TeleportManager.Teleport("Forest_1", null);
            Frames(3);
            // FadeInDelay is left unset here, yet after three frames the cover is still mostly
            // opaque. So the fade starts from black rather than from clear.
            Assert.True(image.color.a > 0.5f);

            EngineLoop.StepFor(1f);
            Assert.Equal(0f, image.color.a);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void EnteringAMapSavesTheGameButLoadingASaveDoesNot(bool justLoaded)
        {
            OnLoad("Forest_3", () =>
            {
                new GameObject("Loaded").AddComponent<GameLoadedHelper>();
                new GameObject("Autosave").AddComponent<SaveOnEnteringMap>();
            });
            SaveService.CurrentFile = "slot2.xml";
            if (justLoaded)
            {
                // The justLoaded parameter marks the entry as coming from a loaded save. The test
                // expects SaveOnEnteringMap to write nothing then.
                TeleportManager.Teleport("Forest_3", Params.Put("justLoaded", true));
            }
            else
            {
                // LightTeleport carries no justLoaded parameter, so 1.5 s later slot2.xml must
                // exist and name Forest_3.
                TeleportManager.LightTeleport("Forest_3");
            }
            EngineLoop.StepFor(1.5f);

            Assert.Equal(!justLoaded, SaveGame.Exists("slot2.xml"));
            if (!justLoaded)
            {
                Assert.Equal("Forest_3", SaveGame.Load("slot2.xml").sceneName);
            }
        }

        [Fact]
        public void TheEndingSaveKeepsCollectiblesAndEndingNotesForNewGamePlus()
        {
            ConditionParser.Parse("V[3]=4; C[21]=1; C[7]=1").Evaluate();
            var data = Global<GameStateHandler>.Instance.GetData();
            data.notes[31] = 1;
            data.notes[12] = 1;
            Global<PlayerState>.Instance.SetItem(5, 2);
            var ending = new GameObject("Ending").AddComponent<EndingSaveCallable>();
            // The first call runs with no current file, and the next assert expects no slot3.xml
            // to be written.
            ending.StartCoroutine(EventCallableInvoker.Call(ending.gameObject, "SaveAndReset", null));
            Frames(1);
            Assert.False(SaveGame.Exists("slot3.xml"));

            SaveService.CurrentFile = "slot3.xml";
            ending.StartCoroutine(EventCallableInvoker.Call(ending.gameObject, "SaveAndReset", null));
            Frames(2);

            // The ending save must be a new game that keeps collectibles 21 and 7 and only note
            // 31; note 12 and all variables and items are dropped. EndingSaveUtils.IsNewGamePlus
            // must also be set.
            var save = SaveGame.Load("slot3.xml");
            Assert.True(save.IsNewGame);
            Assert.True(save.HasCollectible(21) && save.HasCollectible(7));
            Assert.Equal(new[] { 31 }, save.mapData.notes.Keys);
            Assert.Empty(save.mapData.variables);
            Assert.Empty(save.playerData.items);
            Assert.True(EndingSaveUtils.IsNewGamePlus);
        }

        [Fact]
        public void SteamKeepsACopyOfTheTitleScreensSaveFilesFromTheBoot()
        {
            // Init is called so the save service starts with its Steam link. The save is then
            // expected in SteamRemoteStorage as well as on disk.
            SaveService.Init();
            SaveService.CurrentFile = "slot1.xml";
            SaveSyncManager.Save();
            Frames(2);
            Assert.True(SteamRemoteStorage.FileExists("slot1.xml"));

            // The local file and the SaveSyncManager are removed. A second Init must then bring
            // slot1.xml back from the Steam copy, and Delete must remove both copies.
            System.IO.File.Delete(MimeDex.SaveStorage.FileSaveManager.PathOf("slot1.xml"));
            UnityEngine.Object.DestroyImmediate(SaveSyncManager.Instance.gameObject);
            SaveService.Init();
            Assert.True(SaveGame.Exists("slot1.xml"));

            SaveService.Delete("slot1.xml");
            Assert.False(SaveGame.Exists("slot1.xml") || SteamRemoteStorage.FileExists("slot1.xml"));
        }
    }
}
