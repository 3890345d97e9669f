/*
 * Plays the song minigames through the engine loop, building their prefabs and ScriptableObject
 * assets in code and setting serialized fields by name. Launch starts each minigame from an event
 * script that calls an AddressableCallable and then evaluates V[31]=V[30]+1, so the tests expect
 * V[31]==2 after a win writes V[30]=1 and V[31]==1 after an exit. The carillon and eyes tests feed
 * mouse positions and pad presses frame by frame, and read status and grid from the services that
 * StateManager.Put returns. Other tests exercise the carillon grid and service rules directly,
 * without a prefab. The last group covers tubes, the jar, Fantablitz and the mother song's
 * effects.
 */
using System.Linq;
using Game.Songs.Forest.Minigame;
using Game.Songs.Mother.Minigame;
using Game.UI;
using Game.Utilities;
using Game.Utilities.StateX;
using MimeDex.EventSystem;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Xunit;
using D4 = Game.Utilities.Directions4;
using ForestStatus = Game.Songs.Forest.Minigame.Statuses;
using MotherStatus = Game.Songs.Mother.Minigame.Statuses;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    /// <summary>The song minigames started from their event scripts and played to their end; the carillon's rules.</summary>
    public class SongMinigameTests : EngineTest
    {
        public override void Dispose()
        {
            // Clears the state manager before the base teardown, so a status or grid reached
            // through StateManager.Put in one test is not read by the next.
            StateManager.Clear();
            base.Dispose();
        }

        /// <summary>
        /// Shared by every asset built in this class and created lazily. Unity's overloaded null
        /// check also treats a destroyed holder as null, so a new inactive holder is made.
        /// </summary>
        static GameObject holder;

        /// <summary>A prefab asset: kept under an inactive holder, so it never wakes and is only instantiated.</summary>
        static GameObject Asset(string name)
        {
            if (holder == null)
            {
                holder = new GameObject("assets");
                // Deactivating the holder before any child is added means no child component ever
                // runs Awake or OnEnable while it sits here as a prefab.
                holder.SetActive(false);
            }
            return Child(holder.transform, name);
        }

        /// <summary>
        /// Position is local to the parent with z left at 0. The carillon drop slots use x and y to
        /// lay themselves out around the prefab root.
        /// </summary>
        static GameObject Child(Transform parent, string name, float x = 0, float y = 0)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent);
            go.transform.localPosition = new Vector3(x, y);
            return go;
        }

        /// <summary>Sets fields by name and value pairs, as the inspector would.</summary>
        static T With<T>(T target, params object[] fields)
        {
            // The fields array must alternate name and value, for example ("cell", cell, "shadow",
            // cell). An odd count fails on fields[i + 1], and a name slot that is not a string
            // fails on the cast.
            for (int i = 0; i < fields.Length; i += 2)
            {
                Set(target, (string)fields[i], fields[i + 1]);
            }
            return target;
        }

        /// <summary>
        /// CreateInstance already runs the asset's Awake and OnEnable, so those callbacks see
        /// default values, not the fields set afterwards by With.
        /// </summary>
        static T So<T>(params object[] fields) where T : ScriptableObject => With(ScriptableObject.CreateInstance<T>(), fields);

        /// <summary>
        /// Evaluates a condition string against the game's variables. The tests poll V[31] and
        /// V[32] with it.
        /// </summary>
        static bool Holds(string condition) => ConditionParser.ParseExpression(condition, false);

        static InControl.InputDevice Pad()
        {
            var pad = new InControl.InputDevice("Pad");
            InControl.InputManager.AttachDevice(pad);
            // A one-frame press on a fresh device is what switches IControl to joypad mode.
            // Releasing it afterwards keeps the press from reaching the minigame the test starts
            // next.
            pad.Action3.SetPressed(true);
            Frames(1);
            Assert.Equal(IControl.Modes.Joypad, IControl.Mode);
            pad.Action3.SetPressed(false);
            return pad;
        }

        /// <summary>An event script that runs the minigame through the addressable callable, then reads its result, V[30].</summary>
        static void Launch(string key, GameObject prefab, params (string name, Object value)[] parameters)
        {
            var games = new GameObject("games");
            // The reference wraps the prefab object itself. DestroyOnFinish is why the exit test
            // finds no CarillonMinigameController once the script has moved on.
            var flow = new AddressableFlow { Reference = new AssetReference(prefab), Params = new BindingDictionary(), DestroyOnFinish = true };
            foreach (var (name, value) in parameters)
            {
                // Each parameter is bound under its name, such as "carillon", "grid" or
                // "tutorial", for the launched prefab to read.
                flow.Params[name] = value;
            }
            var references = new AddressableDictionary();
            // The key is the same text the script's call element carries, which is how
            // LoadAndRunAddressable picks this flow.
            references[key] = flow;
            Set(games.AddComponent<AddressableCallable>(), "References", references);
            var script = new GameObject("script").AddComponent<MapEvent>();
            // The eval comes after the call on the same page, so V[31] records V[30] plus one. It
            // becomes 2 when the success action set V[30]=1, and the exit test expects 1.
            Set(script, "script", new TextAsset("<event><page><call target='games' method='LoadAndRunAddressable'>" + key +
                "</call><eval>V[31]=V[30]+1</eval></page></event>"));
            var bindings = new BindingDictionary();
            // Binds the call's target attribute, 'games', to the object that holds the
            // AddressableCallable.
            bindings["games"] = games;
            Set(script, "bindings", bindings);
            script.Run();
        }

        #region Carillon

        /// <summary>
        /// Each direction array becomes one road of the gear: Gear(WE, NS) is two crossing roads,
        /// and Gear(WE) has a single west–east road.
        /// </summary>
        static GridGear Gear(params D4[][] roads) => So<GridGear>("m_Roads", roads.Select(d => new Road { Directions = d }).ToArray());

        static readonly D4[] NS = { D4.North, D4.South }, WE = { D4.West, D4.East };

        /// <summary>2×3 gears, all crossed but (0,1), which joins west and east; Lucy enters (0,0) from the north, the goal leaves (0,2) southwards.</summary>
        static Carillon CarillonAsset(GameObject jointPrefab, params Step[] monsters)
        {
            // One cross asset fills five of the six cells; it is shared, not copied per cell.
            var cross = Gear(WE, NS);
            // The joint prefab may be null, as in the grid-only tests that never instantiate
            // anything.
            var joint = So<JointGear>("m_directions", new DirectionMask(Directions.North, Directions.South), "m_Prefab", jointPrefab);
            // The cells run in row order with width 2, so index 2 is cell (0,1), the single-road
            // gear. The lone entry in m_Gears becomes grid.Joints[0]. The success action writes
            // the V[30] that the script's eval reads.
            return So<Carillon>("m_Width", 2, "m_Weight", 3, "m_Cells", new[] { cross, cross, Gear(WE), cross, cross, cross },
                "m_Gears", new[] { joint }, "m_Lucy", new Step(Vector2Int.zero, D4.North), "m_Monsters", monsters,
                "m_Goals", new[] { new Step(new Vector2Int(0, 2), D4.South) }, "m_SuccessAction", "V[30]=1");
        }

        static T Part<T>(GameObject go, string name) where T : Component => Child(go.transform, name).AddComponent<T>();

        /// <summary>The carillon prefab: controller and animator, grid, joint, goals, drop cells (the first four slots of the 3×5 doubled grid, centred), lever and pad cursor.</summary>
        static GameObject CarillonPrefab(out Carillon carillon)
        {
            var settings = ScriptableObject.CreateInstance<GridSettings>();
            // The gear prefab reuses one sprite for cell and shadow. Its "result" child starts
            // inactive, and the win test later expects each of these to be switched on during the
            // outro.
            var gear = Asset("gear");
            var cell = Part<SpriteRenderer>(gear, "cell");
            // The animator on side/gears serves as both sideGears transform and bridgeAnimator.
            var bridge = Child(Child(gear.transform, "side").transform, "gears").AddComponent<Animator>();
            var result = Part<SpriteRenderer>(gear, "result");
            result.gameObject.SetActive(false);
            With(gear.AddComponent<GridGearController>(), "cell", cell, "shadow", cell, "sideGears", bridge.transform, "bridgeAnimator", bridge,
                "result", result, "roadPrefab", Asset("road").AddComponent<SpriteRenderer>(), "settings", settings);

            var joint = Asset("joint");
            // A single sprite stands in for both the gear and its shadow; JointDragController
            // drives the placeable controller on the same object.
            var jointSprite = Part<SpriteRenderer>(joint, "sprite");
            var placeable = With(joint.AddComponent<PlaceableJointGearController>(), "gear", jointSprite, "shadow", jointSprite);
            joint.GetComponent<BoxCollider2D>().size = new Vector2(0.5f, 0.5f);
            With(joint.AddComponent<JointDragController>(), "jointGearController", placeable);

            var goal = Asset("goal");
            var lit = Part<SpriteRenderer>(goal, "lit");
            // The "lit" child fills four slots. The win test checks its active state on the goal
            // placed under "box".
            With(goal.AddComponent<GoalController>(), "litSprite", lit, "animator", goal.AddComponent<Animator>(),
                "bridge", lit, "colorizedBackground", lit, "settings", settings);

            var root = Asset("carillon");
            // Screen() converts world positions to mouse positions through this camera on the
            // root.
            root.AddComponent<Camera>();
            var view = Child(root.transform, "view");
            var box = Child(root.transform, "box");
            var grid = Child(root.transform, "grid");
            grid.AddComponent<SpritesGridLayout>();
            grid.AddComponent<UnityEngine.Rendering.SortingGroup>();
            // The single SpriteRenderer, Animator and transform on "view" fill several animator
            // slots each.
            With(root.AddComponent<CarillonAnimator>(), "fullBlack", view.AddComponent<SpriteRenderer>(), "coverAnimator", view.AddComponent<Animator>(),
                "drawer", view.transform, "background", view.GetComponent<SpriteRenderer>(), "content", view.transform, "box", box.transform,
                "blackCover", view.GetComponent<SpriteRenderer>(), "ui", view.AddComponent<CanvasGroup>(), "clockAnimator", view.GetComponent<Animator>(),
                "clockBackgroundSprites", new Sprite[6]);
            // The joint tray sits at local x 4, away from the drop slots, so a drag has to cross
            // to reach a slot.
            var joints = Child(root.transform, "joints", 4, 0);
            var cells = Child(root.transform, "cells");
            for (int i = 0; i < 4; i++)
            {
                // i runs 0..3 and gives (i % 3 − 1, 2 − i / 3): (−1,2), (0,2), (1,2), (−1,1). The
                // drag and pad tests both end on (−1,1), the fourth slot.
                var slot = Child(cells.transform, "cell", i % 3 - 1, 2 - i / 3);
                slot.layer = LayerMask.NameToLayer("Ground");
                slot.AddComponent<BoxCollider2D>();
                With(slot.AddComponent<CellController>(), "sprite", slot.AddComponent<SpriteRenderer>());
            }
            var lever = Child(root.transform, "lever");
            var handle = Child(lever.transform, "handle");
            handle.AddComponent<HandleAnimator>();
            var arrows = Child(lever.transform, "arrows");
            arrows.AddComponent<AnimatorWrapper>();
            With(lever.AddComponent<LeverController>(), "animator", handle, "arrowsAnimator", arrows);
            With(Child(root.transform, "cursor").AddComponent<SelectionController>(), "jointGearsParent", joints.transform,
                "firstSelectedCell", cells.GetComponentInChildren<CellController>(true));
            var tutorial = Child(root.transform, "tutorial");
            tutorial.AddComponent<CarillonTutorialAnimator>();
            // Lucy gets her own instance of the goal prefab under the root, while Monster and Goal
            // both take the prefab itself. This is why the win test tells goals apart by their
            // parent.
            With(root.AddComponent<CarillonMinigameController>(), "Animator", root, "UsableJointGrid", joints, "Grid", grid, "GridGearPrefab", gear,
                "TutorialAnimator", tutorial, "GoalsParent", box.transform, "Lucy", Object.Instantiate(goal, root.transform), "Monster", goal, "Goal", goal);
            // The joint asset's prefab is the same joint object, so the gear the tests find and
            // drag is the one the asset places.
            carillon = CarillonAsset(joint);
            return root;
        }

        /// <summary>
        /// Each access calls StateManager.Put; the tests read the running carillon's Status and
        /// Grid through it.
        /// </summary>
        static CarillonService Carillon => StateManager.Put<CarillonService>();

        static T Find<T>() where T : Object => Object.FindObjectOfType<T>();

        /// <summary>
        /// Finds the live controller rather than the prefab, because inactive assets are not
        /// returned by FindObjectOfType.
        /// </summary>
        static Vector2 Screen(Vector3 world) => Find<CarillonMinigameController>().GetComponent<Camera>().WorldToScreenPoint(world);

        static void StartCarillon(params (string, Object)[] more)
        {
            var prefab = CarillonPrefab(out var carillon);
            // The caller's extra parameters come first, with the carillon asset appended last.
            Launch("carillon", prefab, more.Append(("carillon", carillon)).ToArray());
            // Fails unless the status reaches Playing within the step limit, which is after the
            // prefab has loaded and any intro has run.
            Assert.True(EngineLoop.StepUntil(() => Carillon.Status.Value == MotherStatus.Playing, 10));
        }

        [Fact]
        public void TheCarillonIsWonByDraggingAGearBetweenTwoCellsAndTurningTheLever()
        {
            StartCarillon();
            var joint = Find<PlaceableJointGearController>();
            // The press starts on the joint's screen position, so the drag picks it up. Two frames
            // at each stage let the drag controller see the press and then the move before the
            // release.
            EngineLoop.SetMousePosition(Screen(joint.transform.position));
            EngineLoop.SetMouseButton(0, true);
            Frames(2);
            // (−1,1) is the fourth drop slot. After the release and ten settling frames the joint
            // must sit exactly there and fill Horizontals[0,0].
            EngineLoop.SetMousePosition(Screen(new Vector3(-1, 1)));
            Frames(2);
            EngineLoop.SetMouseButton(0, false);
            Frames(10);
            Assert.NotNull(Carillon.Grid.Horizontals[0, 0]);
            Assert.Equal(new Vector3(-1, 1), joint.transform.position);

            // The lever's button calls this.
            Find<LeverController>().MoveLeverRight();
            Frames(1);
            // Picks the goal instanced under box, the GoalsParent, rather than Lucy's instance
            // under the root.
            var goal = Object.FindObjectsOfType<GoalController>().First(g => g.transform.parent.name == "box");
            Assert.True(goal.transform.Find("lit").gameObject.activeSelf);

            // The outro flips the tiles in waves from the far corner, the first 2.5 s after the win.
            var tiles = Object.FindObjectsOfType<GridGearController>().Select(g => g.transform.Find("result").gameObject).ToArray();
            Frames(150);
            // After 150 frames the wave has reached tile 4 but not yet tile 1. After 40 more,
            // every tile's result is active.
            Assert.True(tiles[4].activeSelf && !tiles[1].activeSelf);
            Frames(40);
            Assert.True(tiles.All(t => t.activeSelf));
            // V[31]==2 shows the success action ran before the script's eval.
            Assert.True(EngineLoop.StepUntil(() => Holds("V[31]==2"), 15));
        }

        [Fact]
        public void ThePadCarriesTheGearToItsSlotAndTurnsTheLever()
        {
            var pad = Pad();
            StartCarillon();
            // Action1 picks up the gear at the cursor, and a press down carries it from the first
            // slot (−1,2) to (−1,1). The second Action1 drops it into the grid.
            Press(pad.Action1);
            Press(pad.DPad.Down);
            Assert.Equal(new Vector3(-1, 1), Find<PlaceableJointGearController>().transform.position);
            Press(pad.Action1);
            Assert.NotNull(Carillon.Grid.Horizontals[0, 0]);

            // RightBumper turns the lever. The status must read Completed right after the press,
            // with no extra frames.
            Press(pad.RightBumper);
            Assert.Equal(MotherStatus.Completed, Carillon.Status.Value);
            Assert.True(EngineLoop.StepUntil(() => Holds("V[31]==2"), 15));
        }

        /// <summary>A tutorial of one box step with the payload, and the popup that shows it; a click dismisses it.</summary>
        static TutorialAsset Tutorial(string payload, out TMPro.TextMeshProUGUI text)
        {
            // The popup's text, layout and items group are the minimum it is given here. The test
            // later expects "Tap to continue." in this text.
            var popup = new GameObject("popup").AddComponent<Game.UI.Dialog.DialogPopup>();
            text = Child(popup.transform, "text").AddComponent<TMPro.TextMeshProUGUI>();
            With(popup, "TextComponent", text, "Layout", popup.gameObject.AddComponent<UnityEngine.UI.VerticalLayoutGroup>(),
                "ItemsGroup", Child(popup.transform, "items").AddComponent<RectTransform>());
            // With UseGears the carillon shows a gear at Horizontals[0,1] during the tutorial.
            // With Toggle(0, 0) the eyes show an open eye.
            var step = With(new TutorialStep(), "type", TutorialTypes.Box, "payload", payload,
                "translation", new I2.Loc.LocalizedString { mTerm = "TownSquare/D1/Ball/Ball_tutorial_d002_b003" });
            return So<TutorialAsset>("steps", new[] { step });
        }

        [Fact]
        public void TheTutorialDemoPlacesAGearUntilDismissedAndAnExitEndsWithoutTheResult()
        {
            var tutorial = Tutorial("UseGears", out var text);
            var prefab = CarillonPrefab(out var carillon);
            Launch("carillon", prefab, ("carillon", carillon), ("tutorial", tutorial));

            // The null-conditional guards the frames before the grid exists.
            Assert.True(EngineLoop.StepUntil(() => Carillon.Grid?.Horizontals[0, 1] != null, 10));
            Assert.Equal(MotherStatus.Tutorial, Carillon.Status.Value);
            Assert.Equal("Tap to continue.", text.text);
            // One click, pressed and released a frame apart, dismisses the popup. Play then starts
            // with the demo gear taken back out of the grid.
            EngineLoop.SetMouseButton(0, true);
            Frames(1);
            EngineLoop.SetMouseButton(0, false);
            Assert.True(EngineLoop.StepUntil(() => Carillon.Status.Value == MotherStatus.Playing, 5));
            Assert.Null(Carillon.Grid.Horizontals[0, 1]);

            // The exit button calls this.
            Find<CarillonMinigameController>().Exit();
            // V[31]==1 means V[30] was never set, so the exit skipped the success action. The
            // controller is then gone because the flow destroys it on finish.
            Assert.True(EngineLoop.StepUntil(() => Holds("V[31]==1"), 10));
            Assert.Null(Find<CarillonMinigameController>());
        }

        /// <summary>
        /// Builds a joint with no prefab, for grid tests that never place objects. The multiplier
        /// scales how far the joint turns relative to the gear driving it.
        /// </summary>
        static JointGear Joint(float multiplier, params Directions[] directions)
            => So<JointGear>("m_directions", new DirectionMask(directions), "m_rotationMultiplier", multiplier);

        [Fact]
        public void JointsGoOnlyIntoFreeSlotsBetweenCellsAndTouchTheCellsBesideThem()
        {
            var grid = new CarillonGrid(CarillonAsset(null));
            var joint = grid.Joints[0];

            // Coordinates here are on the doubled grid: both even is a cell, one odd is an edge
            // slot and both odd a corner. (0,0) is a cell, so nothing is placed and null returns.
            Assert.Null(grid.PutByCoordinate(joint, 0, 0));
            Assert.False(grid.IsPlaceable(2, 2));
            // (1,0) lies between cells (0,0) and (1,0) and gives a Vertical slot. A second put on
            // the same slot returns null.
            var vertical = grid.PutByCoordinate(joint, 1, 0);
            Assert.Null(grid.PutByCoordinate(joint, 1, 0));
            // (2,3) lies between cells (1,1) and (1,2) and is Horizontal. (1,1) touches four cells
            // and is Diagonal.
            var horizontal = grid.PutByCoordinate(joint, 2, 3);
            var diagonal = grid.PutByCoordinate(joint, 1, 1);
            Assert.Equal((CellSlotTypes.Vertical, CellSlotTypes.Horizontal, CellSlotTypes.Diagonal), (vertical.Type, horizontal.Type, diagonal.Type));
            Assert.Equal(new Vector2Int(2, 3), horizontal.FullPosition);
            // IsAdjacent takes cell coordinates: slot (1,0) touches cell (1,0) but not (0,1), and
            // the corner (1,1) touches (0,1).
            Assert.True(vertical.IsAdjacent(1, 0) && !vertical.IsAdjacent(0, 1) && horizontal.IsAdjacent(1, 2) && diagonal.IsAdjacent(0, 1));

            // Removal by coordinates succeeds only once, and removal by the returned slot works
            // too. A freed slot then takes a joint again.
            Assert.True(grid.RemovePlaced(1, 0));
            Assert.False(grid.RemovePlaced(1, 0));
            Assert.True(grid.RemovePlaced(diagonal));
            Assert.NotNull(grid.PutByCoordinate(joint, 1, 0));
        }

        [Fact]
        public void ATurnSpreadsThroughTheJointsUnlessTwoOfThemMeetAtOneGear()
        {
            var grid = new CarillonGrid(CarillonAsset(null));
            // A north–south joint with multiplier 2 at (0,1) links cells (0,0) and (0,1).
            var joint = grid.PutByCoordinate(Joint(2, Directions.North, Directions.South), 0, 1);
            float Angle(int x, int y) => grid.At(x, y).Angle;

            Assert.True(grid.ApplyRotationDeltaAt(0, 0, 90));
            // Turning cell (0,0) by 90 turns the joint by −90×2 = −180 and cell (0,1) by +180.
            // Cell (1,0) has no link and stays at 0.
            Assert.Equal((90f, 180f, -180f, 0f), (Angle(0, 0), Angle(0, 1), joint.Angle, Angle(1, 0)));

            grid.PutByCoordinate(Joint(1, Directions.East, Directions.West), 1, 0);
            // With an east–west multiplier-1 joint at (1,0), a −90 turn sends (0,1) from 180 back
            // to 0 and gives (1,0) −90, the same as the driving cell.
            Assert.True(grid.ApplyRotationDeltaAt(0, 0, -90));
            Assert.Equal((0f, 0f, -90f), (Angle(0, 0), Angle(0, 1), Angle(1, 0)));

            grid.PutByCoordinate(Joint(1), 1, 1);
            // A corner joint at (1,1) touches all four cells, making a second path into one gear.
            // The turn is refused, returns false and leaves every angle unchanged.
            Assert.False(grid.ApplyRotationDeltaAt(0, 0, 90));
            Assert.Equal((0f, 0f, -90f), (Angle(0, 0), Angle(0, 1), Angle(1, 0)));
        }

        [Fact]
        public void TheLeverTurnsLucysGroupAndLetsTheOthersSpringBackTillAPathJoinsTheGoalsWithoutAMonster()
        {
            var service = Carillon;
            // The monster sits on cell (0,1) facing south. The joint placed at (0,1) ties that
            // cell to Lucy's cell (0,0).
            service.Init(CarillonAsset(null, new Step(new Vector2Int(0, 1), D4.South)), 1);
            var joint = service.PutByCoordinate(service.Grid.Joints[0], 0, 1);

            Assert.True(service.RotateBy(90));
            Assert.Equal((90f, 90f), (service.Grid.At(0, 0).Angle, service.Grid.At(0, 1).Angle));
            // Both linked cells turn to 90, the monster's cell is marked Collision, and the game
            // stays Preparing.
            Assert.Equal(PlacedGridGearStatuses.Collision, service.Grid.At(0, 1).Status);
            Assert.Equal(MotherStatus.Preparing, service.Status.Value);

            service.RemovePlaced(joint);
            // Without the joint only Lucy's cell turns, reaching 180, while (0,1) springs back
            // from 90 to 0. Lucy's cell is then marked Traversed.
            service.RotateBy(90);
            Assert.Equal((180f, 0f), (service.Grid.At(0, 0).Angle, service.Grid.At(0, 1).Angle));
            Assert.Equal(PlacedGridGearStatuses.Traversed, service.Grid.At(0, 0).Status);

            service.Init(CarillonAsset(null), 1);
            service.PutByCoordinate(service.Grid.Joints[0], 0, 1);
            // With no monster, a −90 turn of the linked pair completes the path: the status
            // becomes Completed and goal cell (0,2) is marked Success.
            service.RotateBy(-90);
            Assert.Equal(MotherStatus.Completed, service.Status.Value);
            Assert.Equal(PlacedGridGearStatuses.Success, service.Grid.At(0, 2).Status);
        }

        #endregion

        #region Eyes

        /// <summary>
        /// Each access calls StateManager.Put; the eyes tests read Status and Grid through it.
        /// </summary>
        static EyesService Eyes => StateManager.Put<EyesService>();

        /// <summary>3×2 cells: eyes A (0,0), C (2,0) and B (0,1), a wall of energy 2 between A and C.</summary>
        static GameObject EyesPrefab(out EyesGrid grid)
        {
            var light = Asset("light");
            // The light prefab becomes the controller's GridPrefab, one instance per cell. The pad
            // test reads one instance's Horizontal and Vertical parameters.
            With(light.AddComponent<LightController>(), "lightAnimator", light.AddComponent<Animator>());
            var eye = Asset("eye");
            eye.AddComponent<Animator>();
            eye.AddComponent<BoxCollider2D>();
            var ray = Part<Animator>(eye, "ray");
            ray.gameObject.AddComponent<SpriteRenderer>();
            // One ray animator serves all four directions, which is enough for the tests' checks.
            With(eye.AddComponent<EyeController>(), "westRay", ray, "eastRay", ray, "northRay", ray, "southRay", ray);
            var wall = Asset("wall");
            wall.AddComponent<Animator>();
            // The wall's text shows its count. The tests expect alpha 0 after a failure and "1"
            // after the win.
            With(wall.AddComponent<WallController>(), "text", wall.AddComponent<TMPro.TextMeshPro>());
            var tile = Asset("tile");
            // Selection tiles flag themselves through the "Active" bool, and the pad test counts
            // exactly one.
            With(tile.AddComponent<JoypadTileSelector>(), "animator", tile.AddComponent<Animator>(), "activeParameterName", "Active");

            var root = Asset("eyes");
            var board = Child(root.transform, "grid");
            var back = Child(board.transform, "back");
            back.AddComponent<SpritesGridLayout>();
            var front = Child(board.transform, "front");
            var view = Child(root.transform, "view");
            var cover = view.AddComponent<SpriteRenderer>();
            Part<SpriteRenderer>(view, "inner");
            With(root.AddComponent<EyesMinigameAnimator>(), "background", cover, "grid", board.transform, "ui", view.AddComponent<CanvasGroup>(),
                "failureAnimator", view.AddComponent<Animator>(), "successCover", cover);
            // With gridSize 1 each pad step moves the cursor one world unit, from cell centre to
            // cell centre.
            With(root.AddComponent<EyesMinigameJoypad>(), "cursor", Child(root.transform, "cursor"), "gridSize", 1f, "selectionPrefab", tile,
                "selectionParent", Child(root.transform, "tiles").transform);
            With(root.AddComponent<EyesMinigameController>(), "BackgroundParent", back.transform, "ForegroundParent", front.transform, "mainAnimator", root,
                "EyePrefab", eye, "WallPrefab", wall, "GridPrefab", light);
            // The wall stands in cell (1,0), between eyes A and C on the top row.
            var walls = new[] { With(new Wall(), "position", new Vector2Int(1, 0)) };
            grid = So<EyesGrid>("width", 3, "height", 2, "eyes", new[] { Vector2Int.zero, new Vector2Int(2, 0), new Vector2Int(0, 1) }, "walls", walls);
            return root;
        }

        static void StartEyes()
        {
            // The main camera at z −10 looks at the z 0 plane, where Click's world points lie.
            var camera = new GameObject("camera") { tag = "MainCamera" }.AddComponent<Camera>();
            camera.transform.position = new Vector3(0, 0, -10);
            Launch("eyes", EyesPrefab(out var grid), ("grid", grid));
            Assert.True(EngineLoop.StepUntil(() => Eyes.Status.Value == ForestStatus.Playing, 10));
            // The scene's victory listener gives the script its result.
            Get<UnityEngine.Events.UnityEvent>(Find<EyesMinigameController>(), "onVictory").AddListener(() => ConditionParser.Parse("V[30]=1").Evaluate());
        }

        /// <summary>
        /// Cell (x, y) sits at world (x − 1, 0.5 − y), so (−1, 0.5) is A, (1, 0.5) is C and (−1,
        /// −0.5) is B. Pressing and releasing one frame apart makes one click.
        /// </summary>
        static void Click(float x, float y)
        {
            EngineLoop.SetMousePosition(Camera.main.WorldToScreenPoint(new Vector3(x, y)));
            EngineLoop.SetMouseButton(0, true);
            Frames(1);
            EngineLoop.SetMouseButton(0, false);
            Frames(1);
        }

        [Fact]
        public void TheEyesFailWhenTwoRaysMeetAWallThenStartAgainAndAreWonWhenEveryCellIsLit()
        {
            StartEyes();
            var wall = Find<WallController>().GetComponent<TMPro.TextMeshPro>();
            // Opening A and then C sends two rays into the wall between them, which fails the
            // round and fades the wall's text to alpha 0.
            Click(-1, 0.5f);
            Click(1, 0.5f);
            Assert.Equal(ForestStatus.Failure, Eyes.Status.Value);
            Assert.Equal(0f, wall.alpha);

            // After the failure the board restarts by itself with every eye closed.
            Assert.True(EngineLoop.StepUntil(() => Eyes.Status.Value == ForestStatus.Playing, 5));
            Assert.Empty(Eyes.Grid.ActiveEyes);
            // B with C lights every cell without the clash, winning the board and leaving the
            // wall's count at "1".
            Click(-1, -0.5f);
            Click(1, 0.5f);
            Assert.Equal(ForestStatus.Success, Eyes.Status.Value);
            Assert.Equal("1", wall.text);
            Assert.True(EngineLoop.StepUntil(() => Holds("V[31]==2"), 10));
        }

        [Fact]
        public void AnEyeTheTutorialOpensIsClosedAgainWhenPlayBegins()
        {
            var tutorial = Tutorial("Toggle(0, 0)", out _);
            var prefab = EyesPrefab(out var grid);
            // The tutorial animator is added to the inactive asset after the field is set, so it
            // wakes only in the instantiated copy.
            Set(prefab.GetComponent<EyesMinigameController>(), "tutorialAnimator", Child(prefab.transform, "tutorial"));
            prefab.transform.Find("tutorial").gameObject.AddComponent<EyesTutorialAnimator>();
            new GameObject("camera") { tag = "MainCamera" }.AddComponent<Camera>();
            Launch("eyes", prefab, ("grid", grid), ("tutorial", tutorial));

            // Waits for both the tutorial status and the eye that Toggle(0, 0) opened, since the
            // demo acts after the status changes.
            Assert.True(EngineLoop.StepUntil(() => Eyes.Status.Value == ForestStatus.Tutorial && Eyes.Grid.ActiveEyes.Any(), 10));
            EngineLoop.SetMouseButton(0, true);
            Frames(1);
            EngineLoop.SetMouseButton(0, false);
            Assert.True(EngineLoop.StepUntil(() => Eyes.Status.Value == ForestStatus.Playing, 5));
            Assert.Empty(Eyes.Grid.ActiveEyes);
        }

        [Fact]
        public void ThePadPointerMovesOverTheCellsAndOpensTheEyeUnderIt()
        {
            var pad = Pad();
            StartEyes();
            // The pad cursor starts on B at (−1, −0.5), and Action1 opens that eye.
            Press(pad.Action1);
            Assert.Single(Eyes.Grid.ActiveEyes);
            var lit = Object.FindObjectsOfType<LightController>()[4].GetComponent<Animator>();
            // Light index 4 must show the ray with Horizontal 1 and Vertical 0.
            Assert.Equal((1, 0), (lit.GetInteger("Horizontal"), lit.GetInteger("Vertical")));
            Press(pad.DPad.Right);
            Press(pad.DPad.Right);
            Press(pad.DPad.Up);
            Frames(60);
            // Right, right, up moves one unit per press from (−1, −0.5) to (1, 0.5), cell C. Sixty
            // frames let the cursor finish moving.
            Assert.Equal(new Vector3(1, 0.5f), GameObject.Find("cursor").transform.position);
            Assert.True(Object.FindObjectsOfType<JoypadTileSelector>().Count(t => t.GetComponent<Animator>().GetBool("Active")) == 1);

            // Opening C with B already open lights every cell, as in the click test.
            Press(pad.Action1);
            Assert.Equal(ForestStatus.Success, Eyes.Status.Value);
            Assert.True(EngineLoop.StepUntil(() => Holds("V[31]==2"), 10));
        }

        #endregion

        #region Tubes, Fantablitz, song effects

        [Fact]
        public void TheJarFillsOnceTheTurnedSpoutAndTheLiftedTubeLetTheStreamReachIt()
        {
            var spout = new GameObject("spout");
            // The first entry has no condition and turns the spout to 90°. The second, on
            // S[50]==1, turns it back to 0 over 0.5 s.
            var angles = new[] { new Game.Gameplay.Tubes.ConditionalRotationAnimator.ConditionalAngles { Rotation = new Vector3(0, 0, 90) },
                new Game.Gameplay.Tubes.ConditionalRotationAnimator.ConditionalAngles { Condition = "S[50]==1", Time = 0.5f } };
            With(spout.AddComponent<Game.Gameplay.Tubes.ConditionalRotationAnimator>(), "Angles", angles);
            // Sixty particles per second is the stream whose collisions fill the jar.
            spout.AddComponent<ParticleSystem>().emission.rateOverTime = 60;

            var structure = new GameObject("structure");
            var left = Child(structure.transform, "left");
            var right = Child(structure.transform, "right");
            var tube = Child(structure.transform, "tube");
            tube.AddComponent<BoxCollider2D>();
            With(tube.AddComponent<Game.Gameplay.Tubes.Tube>(), "Left", left.transform, "Right", right.transform, "Graphics", Child(tube.transform, "graphics").transform);
            // The unconditional entry puts the ends at (2,−1) and (2,1). The entry for S[51]==1
            // raises them to (2,2) and (2,4).
            var down = new Game.Gameplay.Tubes.TubeStructureController.ConditionalPosition { Left = new Vector3(2, -1), Right = new Vector3(2, 1) };
            var up = new Game.Gameplay.Tubes.TubeStructureController.ConditionalPosition { Left = new Vector3(2, 2), Right = new Vector3(2, 4), Condition = "S[51]==1" };
            With(structure.AddComponent<Game.Gameplay.Tubes.TubeStructureController>(), "Left", left.transform, "Right", right.transform, "Positions", new[] { down, up });

            var jar = new GameObject("jar");
            jar.transform.position = new Vector3(5, 0);
            jar.AddComponent<BoxCollider2D>();
            // The jar at (5,0) needs 20 collisions over about a second to set V[32].
            With(jar.AddComponent<Game.Gameplay.Tubes.Jar>(), "NumberOfCollisions", 20, "SecondsForCompletion", 1, "SuccessCondition", "V[32]");

            Frames(60);
            ConditionParser.Parse("S[50]=1").Evaluate();
            Frames(240);
            // The tube stretches to the 2-unit distance between its ends. The jar stays at 0
            // because the lowered tube does not bring the stream to it.
            Assert.Equal(2f, tube.transform.localScale.x, 3);
            Assert.True(Holds("V[32]==0"));

            ConditionParser.Parse("S[51]=1").Evaluate();
            Frames(70);
            // Once raised, the tube sits at (2,3), the midpoint of (2,2) and (2,4), and the jar
            // can fill.
            Assert.Equal(new Vector3(2, 3), tube.transform.localPosition);
            Assert.True(EngineLoop.StepUntil(() => Holds("V[32]==1"), 4));
        }

        [Fact]
        public void ASingleStateTubeStructureMovesEachPartToItsHoldingEntryAndStaysWhenNoneHolds()
        {
            var exceptions = new System.Collections.Generic.List<string>();
            // Any exception logged while the structure runs is recorded, and the test expects
            // none.
            Application.LogCallback log = (text, trace, type) => { if (type == LogType.Exception) exceptions.Add(text); };
            Application.logMessageReceived += log;
            try
            {
                var structure = new GameObject("structure");
                // The structure stays inactive while its fields are set, so it starts with them
                // filled.
                structure.SetActive(false);
                var left = Child(structure.transform, "left", 1);
                var right = Child(structure.transform, "right", 3);
                With(structure.AddComponent<Game.Gameplay.Tubes.TubeStructureSingleStateController>(), "Left", left.transform, "Right", right.transform,
                    "CoordX", new[] { new Game.Gameplay.Tubes.TubeStructureSingleStateController.ConditionalPositionX { Position = new Vector2(2, 0), Condition = "S[52]==0", Time = 0.5f },
                        new Game.Gameplay.Tubes.TubeStructureSingleStateController.ConditionalPositionX { Position = new Vector2(6, 0), Condition = "S[52]==1", Time = 0.5f } },
                    "CoordY", new[] { new Game.Gameplay.Tubes.TubeStructureSingleStateController.ConditionalPositionY { Position = new Vector2(0, 1) } },
                    "LeftRight", new[] { new Game.Gameplay.Tubes.TubeStructureSingleStateController.ConditionalLeftRight { Right = new Vector3(4, 0), Condition = "S[53]==1", Time = 0.5f } });
                structure.SetActive(true);
                Frames(2);
                // CoordX takes x 2 from the S[52]==0 entry and CoordY takes y 1 from its
                // unconditional entry. Left keeps its start at x 1 because no LeftRight entry
                // holds yet.
                Assert.Equal((new Vector3(2, 1), 1f), (structure.transform.localPosition, left.transform.localPosition.x));

                ConditionParser.Parse("S[52]=1").Evaluate();
                Frames(40);
                // S[52]=2 matches no CoordX entry, so x stays at 6. S[53]=1 moves the ends to the
                // entry's default Left at 0 and its Right at 4.
                ConditionParser.Parse("S[52]=2").Evaluate();
                ConditionParser.Parse("S[53]=1").Evaluate();
                Frames(40);
                Assert.Equal(new Vector3(6, 1), structure.transform.localPosition);
                Assert.Equal((0f, 4f), (left.transform.localPosition.x, right.transform.localPosition.x));
                Assert.Empty(exceptions);
            }
            finally
            {
                Application.logMessageReceived -= log;
            }
        }

        [Fact]
        public void FantablitzDrawsACardForEachObjectAgreeingInBothOrNeitherOfColourAndItemTillTheDeckEnds()
        {
            // Whichever card is shown first, miss (red sofa) agrees with it in exactly one of
            // colour and item. Match (red mouse) agrees with each card in both or in neither.
            Game.Fantablitz.Card Card(Game.Fantablitz.Colors color, Game.Fantablitz.Items item) => So<Game.Fantablitz.Card>("color", color, "item", item);
            var match = So<Game.Fantablitz.Object>("color", Game.Fantablitz.Colors.Red, "item", Game.Fantablitz.Items.Mouse);
            var miss = So<Game.Fantablitz.Object>("color", Game.Fantablitz.Colors.Red, "item", Game.Fantablitz.Items.Sofa);
            var go = new GameObject("fantablitz");
            // The game object stays inactive until Cards is set, so the component starts with the
            // deck filled.
            go.SetActive(false);
            var game = With(go.AddComponent<Game.Fantablitz.Fantablitz>(), "Cards",
                new[] { Card(Game.Fantablitz.Colors.Red, Game.Fantablitz.Items.Mouse), Card(Game.Fantablitz.Colors.Green, Game.Fantablitz.Items.Sofa) });
            go.SetActive(true);
            var service = StateManager.Put<Game.Fantablitz.FantaService>();
            Frames(2);
            var first = service.CurrentCard.Value;
            Assert.Equal(Game.Fantablitz.Statuses.Playing, service.Status.Value);

            game.Select(miss);
            Assert.Same(first, service.CurrentCard.Value);
            // The match draws the second card. A second match is then accepted as well, which
            // empties the deck.
            game.Select(match);
            Assert.NotSame(first, service.CurrentCard.Value);
            game.Select(match);
            Frames(2);
            Assert.Equal(Game.Fantablitz.Statuses.Ended, service.Status.Value);
            // After the deck ends the card property itself is null, not only its value.
            Assert.Null(service.CurrentCard);

            var second = new GameObject("second table");
            second.SetActive(false);
            With(second.AddComponent<Game.Fantablitz.Fantablitz>(), "Cards", new[] { Card(Game.Fantablitz.Colors.Red, Game.Fantablitz.Items.Mouse) });
            // A new table sets the same service back to Playing.
            second.SetActive(true);
            Frames(2);
            Assert.Equal(Game.Fantablitz.Statuses.Playing, StateManager.Put<Game.Fantablitz.FantaService>().Status.Value);
        }

        [Fact]
        public void TheMotherSongLinksLucyToHerMotherWithParticlesWhileItPlays()
        {
            var lucy = new GameObject("lucy");
            var mother = new GameObject("mother");
            mother.transform.position = new Vector3(6, 0);
            var glow = new GameObject("glow").AddComponent<SpriteRenderer>();
            glow.gameObject.SetActive(false);
            var main = new GameObject("main") { tag = "MainCamera" }.AddComponent<Camera>();
            main.transform.position = new Vector3(1, 2, -10);
            var go = new GameObject("effects");
            go.SetActive(false);
            var particles = go.AddComponent<ParticleSystem>();
            var effectsCamera = new GameObject("camera").AddComponent<Camera>();
            With(go.AddComponent<Game.Songs.Mother.SongEffects>(), "effectsCamera", effectsCamera, "subject", lucy.transform,
                "relatedCharacter", mother.transform, "glowSprite", glow);
            go.SetActive(true);
            // Stopping the system after enabling clears any play-on-awake start, so only the event
            // can start it.
            particles.Stop();

            // The event is raised with id 2. Lucy then moves to (2,0) before the frame in which
            // the effects update.
            GameEventBus.DispatchEvent((GameEventBus.EventNames)204, Params.Put("id", 2));
            lucy.transform.position = new Vector3(2, 0);
            Frames(1);
            Assert.True(particles.isPlaying && glow.gameObject.activeSelf);
            // Lucy at (2,0) and her mother at (6,0) are 4 apart, which gives the shape radius 2,
            // half that distance, and centres it at (4,0), their midpoint.
            Assert.Equal((2f, new Vector3(4, 0), new Vector3(0, 0, 180)), (particles.shape.radius, particles.shape.position, particles.shape.rotation));
            // The glow follows Lucy, and the effects camera copies the main camera's position.
            Assert.Equal((lucy.transform.position, main.transform.position), (glow.transform.position, effectsCamera.transform.position));

            GameEventBus.DispatchEvent((GameEventBus.EventNames)207);
            // Stopping needs no extra frame: particles and glow are off as soon as the event is
            // dispatched.
            Assert.False(particles.isPlaying || glow.gameObject.activeSelf);
        }

        #endregion
    }
}
