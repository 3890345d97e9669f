/*
 * Plays the jigsaw minigame and the frog-and-hedgehog race through simulated mouse and joypad
 * input. The jigsaw is built as a prefab and loaded by a map event's call through an addressable
 * table. Its victory and exit events write V[24], and the event then writes V[30], so together
 * they show that the minigame ended and how. The race is built directly in the scene and started
 * through StateManager. It is expected to end in Town at the "race" spawn point, with its result
 * in V[24].
 */
using System.Linq;
using Game.Minigames.JigsawPuzzle;
using Game.Minigames.Race;
using Game.Utilities.StateX;
using Game.UI;
using Game.Utilities;
using InControl;
using MimeDex.EventSystem;
using MimeDex.Extensions;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>The jigsaw puzzle run from its event script, and the frog and hedgehog race.</summary>
    public class PuzzleAndRaceTests : EngineTest
    {
        /// <summary>
        /// Creates a named child with the given components at a local position; a Vector2 position
        /// leaves local z at 0.
        /// </summary>
        static GameObject Child(GameObject parent, string name, Vector2 position, params System.Type[] components)
        {
            var go = new GameObject(name, components);
            go.transform.SetParent(parent.transform);
            go.transform.localPosition = position;
            return go;
        }

        static bool Holds(string condition) => ConditionParser.ParseExpression(condition, false);

        /// <summary>A map event whose page runs the named minigame through the scene's addressables, then marks V[30].</summary>
        static void RunFromScript(string key, GameObject prefab)
        {
            // Inactive until its addressable table is written, so the callable wakes with the key
            // already mapped.
            var scene = new GameObject("Minigames");
            scene.SetActive(false);
            var references = new AddressableDictionary();
            // DestroyOnFinish goes with the tests' checks that no presenter remains once the
            // minigame has ended.
            var flow = new AddressableFlow { Reference = new AssetReference(prefab), Params = new BindingDictionary(), DestroyOnFinish = true };
            references[key] = flow;
            Set(scene.AddComponent<AddressableCallable>(), "References", references);
            scene.SetActive(true);
            var mapEvent = new GameObject("event").AddComponent<MapEvent>();
            // The page calls LoadAndRunAddressable on the object bound as "minigames", passing the
            // key, and then sets V[30].
            Set(mapEvent, "script", new TextAsset("<event><page><call target='minigames' method='LoadAndRunAddressable'>" + key +
                "</call><eval>V[30]=1</eval></page></event>"));
            Set(mapEvent, "bindings", new BindingDictionary { ["minigames"] = scene });
            mapEvent.Run();
        }

        #region Jigsaw

        /// <summary>
        /// The jigsaw prefab: its camera, a static piece at the origin and a draggable one at (3,0) turned by looseAngle, and the
        /// tutorial with its practice piece (turned 270 degrees) and its target shape at (2,2).
        /// </summary>
        static GameObject JigsawPrefab(float looseAngle = 270)
        {
            // Inactive until every part is added, so the presenters wake with their references
            // set.
            var root = new GameObject("Jigsaw");
            root.SetActive(false);
            root.AddComponent<Animator>();
            root.AddComponent<AnimatorWrapper>();
            var camera = Child(root, "Camera", Vector2.zero, typeof(Camera));
            // The camera is at z -10 facing pieces at z 0, so the screen points MouseAt computes
            // land on the pieces' plane.
            camera.transform.position = new Vector3(0, 0, -10);
            var presenter = root.AddComponent<JigsawPuzzlePresenter>();
            var tutorial = ScriptableObject.CreateInstance<TutorialAsset>();
            Set(tutorial, "steps", new TutorialStep[0]);
            Set(presenter, "tutorial", tutorial);
            Set(presenter, "mainCamera", camera.GetComponent<Camera>());
            Set(presenter, "animatorWrapper", root);
            var fixedPiece = ScriptableObject.CreateInstance<PuzzlePiece>();
            var loosePiece = ScriptableObject.CreateInstance<PuzzlePiece>();
            // Only the loose piece can be dragged, and each piece lists the other as its neighbor.
            Set(loosePiece, "isDraggable", true);
            Set(fixedPiece, "neighbors", new[] { loosePiece });
            Set(loosePiece, "neighbors", new[] { fixedPiece });
            Set(presenter, "pieces", new[] { Piece(root, fixedPiece, Vector2.zero, 0), Piece(root, loosePiece, new Vector2(3, 0), looseAngle) });

            var overlay = Child(root, "Overlay", Vector2.zero, typeof(SpriteRenderer), typeof(CanvasGroup), typeof(Animator), typeof(ParticleSystem));
            // The practice piece starts hidden; (-3,2,0) and 270 are the position and angle set
            // for its rotation.
            var practice = Child(root, "Practice", Vector2.zero, typeof(BoxCollider2D));
            practice.SetActive(false);
            var rotator = Child(practice, "Rotator", Vector2.zero);
            var practiceController = practice.AddComponent<TutorialPieceController>();
            Set(practiceController, "clickCollider", practice.GetComponent<BoxCollider2D>());
            Set(practiceController, "rotator", rotator.transform);
            // (LayerMask)1 is the mask with only layer 0 set.
            Set(practiceController, "layerMask", (LayerMask)1);
            Set(practiceController, "rotationPosition", new Vector3(-3, 2, 0));
            Set(practiceController, "rotationRotation", 270f);
            var tutorialPresenter = root.AddComponent<TutorialPresenter>();
            Set(tutorialPresenter, "Black", overlay.GetComponent<SpriteRenderer>());
            Set(tutorialPresenter, "Title", overlay.GetComponent<CanvasGroup>());
            Set(tutorialPresenter, "Icon", overlay.GetComponent<Animator>());
            Set(tutorialPresenter, "SuccessParticle", overlay.GetComponent<ParticleSystem>());
            Set(tutorialPresenter, "Piece", practiceController);
            Set(tutorialPresenter, "Shape", Child(root, "Shape", new Vector2(2, 2)).transform);
            Set(tutorialPresenter, "Line", Child(root, "Line", Vector2.zero).transform);
            return root;
        }

        /// <summary>
        /// A piece with a click collider, a rotator child turned by angle about z, and a sprite
        /// under the rotator, so the turn is carried by the child and not by the piece.
        /// </summary>
        static PuzzlePieceController Piece(GameObject root, PuzzlePiece data, Vector2 position, float angle)
        {
            var go = Child(root, "Piece", position, typeof(BoxCollider2D));
            var rotator = Child(go, "Rotator", Vector2.zero);
            rotator.transform.eulerAngles = new Vector3(0, 0, angle);
            var visor = Child(rotator, "Visor", Vector2.zero, typeof(SpriteRenderer));
            var controller = go.AddComponent<PuzzlePieceController>();
            Set(controller, "piece", data);
            Set(controller, "clickCollider", go.GetComponent<BoxCollider2D>());
            Set(controller, "rotator", rotator.transform);
            Set(controller, "sprite", visor.GetComponent<SpriteRenderer>());
            Set(controller, "layerMask", (LayerMask)LayerMask.GetMask("Ground"));
            Set(controller, "staticLayerName", "Default");
            return controller;
        }

        /// <summary>The mouse over a world point of the minigame's camera (at (0,0,-10), as the main one would be).</summary>
        static void MouseAt(Vector2 world)
        {
            // Converts the world point to screen pixels with the first camera found, moves the
            // mouse there and lets one frame pass.
            var camera = Object.FindObjectsOfType<Camera>().First();
            EngineLoop.SetMousePosition(camera.WorldToScreenPoint(world));
            Frames(1);
        }

        static void MouseButton(int button, bool down)
        {
            EngineLoop.SetMouseButton(button, down);
            Frames(1);
        }

        static JigsawPuzzlePresenter Jigsaw(float looseAngle = 270)
        {
            // Runs the jigsaw through the map event and waits 30 frames for the prefab to load,
            // then hooks victory to V[24]=1 and exit to V[24]=2.
            RunFromScript("Jigsaw", JigsawPrefab(looseAngle));
            Frames(30);
            var presenter = Object.FindObjectOfType<JigsawPuzzlePresenter>();
            Get<UnityEvent>(presenter, "onVictory").AddListener(() => ConditionParser.Parse("V[24]=1").Evaluate());
            Get<UnityEvent>(presenter, "onExit").AddListener(() => ConditionParser.Parse("V[24]=2").Evaluate());
            return presenter;
        }

        /// <summary>Pushes the stick until the joypad cursor is over a world point.</summary>
        static void PadCursorTo(InputDevice pad, Vector2 world)
        {
            var camera = Object.FindObjectsOfType<Camera>().First();
            // Steers the stick each frame, at full deflection while more than 10 pixels away and
            // at offset/10 after that (4 pixels give 0.4). It stops within 1 pixel, with a limit
            // of 5 passed to StepUntil. The stick is then centred so the cursor stays.
            Assert.True(EngineLoop.StepUntil(() =>
            {
                var offset = (Vector2)camera.WorldToScreenPoint(world) - (Vector2)IControl.cursorPosition;
                pad.LeftStick.SetValue(offset.magnitude > 10 ? offset.normalized : offset / 10f);
                return offset.magnitude < 1;
            }, 5));
            pad.LeftStick.SetValue(Vector2.zero);
            Frames(1);
        }

        static void Press(InputControl control, bool down)
        {
            control.SetPressed(down);
            Frames(1);
        }

        /// <summary>
        /// Drags with the left button in ten moves of a tenth of the way each: from (-3,2) to
        /// (2,2), that is 0.5 units per frame.
        /// </summary>
        static void MouseDrag(Vector2 from, Vector2 to)
        {
            MouseAt(from);
            MouseButton(0, true);
            for (int i = 1; i <= 10; i++)
            {
                MouseAt(Vector2.Lerp(from, to, i / 10f));
            }
            MouseButton(0, false);
        }

        [Fact]
        public void TheJigsawTeachesThenIsSolvedWithTheMouse()
        {
            Jigsaw();
            var practice = Object.FindObjectOfType<TutorialPieceController>();
            Frames(60);
            // A right-click turns the practice piece, which is then dragged to the shape at (2,2);
            // the tutorial is marked seen in S[736] and the practice piece hidden.
            MouseAt(new Vector2(-3, 2));
            MouseButton(1, true);
            MouseButton(1, false);
            Frames(150);
            MouseDrag(new Vector2(-3, 2), new Vector2(2, 2));
            Frames(200);
            Assert.True(Holds("S[736]==1"));
            Assert.False(practice.gameObject.activeSelf);

            // The loose piece at (3,0) gets one right-click and is dragged onto the fixed piece at
            // the origin; the puzzle is expected solved, the event finished and the minigame
            // destroyed.
            MouseAt(new Vector2(3, 0));
            MouseButton(1, true);
            MouseButton(1, false);
            MouseDrag(new Vector2(3, 0), new Vector2(0, 0));
            Frames(300);
            Assert.True(Holds("V[24]==1 && V[30]==1"));
            Assert.Null(Object.FindObjectOfType<JigsawPuzzlePresenter>());
        }

        [Fact]
        public void ASeenTutorialIsSkippedAndTheJoypadTurnsAndJoinsThePieces()
        {
            // Setting S[736] beforehand skips the tutorial.
            ConditionParser.Parse("S[736]=1").Evaluate();
            Jigsaw(90);
            // A virtual InControl pad: the right trigger turns the piece, and Action1 held down
            // drags it.
            var pad = new InputDevice("Pad");
            InputManager.AttachDevice(pad);
            Frames(60);
            PadCursorTo(pad, new Vector2(3, 0));
            Press(pad.RightTrigger, true);
            Press(pad.RightTrigger, false);
            Press(pad.Action1, true);
            // Dropped at (0.3,0.2), not exactly on the origin, and still expected to join.
            PadCursorTo(pad, new Vector2(0.3f, 0.2f));
            Press(pad.Action1, false);
            Frames(300);
            Assert.True(Holds("V[24]==1 && V[30]==1"));
        }

        [Fact]
        public void LeavingDuringTheTutorialEndsTheJigsawUnsolvedAndTheTutorialUnseen()
        {
            var presenter = Jigsaw();
            Frames(60);
            // Leaving before the tutorial ends writes the exit value to V[24]; the event still
            // goes on to set V[30], and S[736] stays 0.
            presenter.Exit();
            Frames(150);
            Assert.True(Holds("V[24]==2 && V[30]==1 && S[736]==0"));
            Assert.Null(Object.FindObjectOfType<JigsawPuzzlePresenter>());
        }

        #endregion

        #region Race

        /// <summary>A runner as the race scene holds it: its animator, its collider and a kinematic body (for the finish line's trigger).</summary>
        static GameObject Runner(string name, float y)
        {
            var go = new GameObject(name, typeof(Animator), typeof(BoxCollider2D), typeof(Rigidbody2D));
            go.transform.position = new Vector3(0, y, 0);
            go.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
            return go;
        }

        /// <summary>
        /// The race scene: the frog the player drives, the hedgehog the AI drives (at most 0.25 units a second), the finish line at
        /// x=2.5 and the cover; the result goes to V[24] and the race ends at the "race" spawn point of Town.
        /// </summary>
        static RaceService Race()
        {
            // The frog jumps on its InputController's action, and the hedgehog runs on its
            // AIController's action.
            var frog = Runner("Frog", 0);
            var jumps = frog.AddComponent<FrogController>();
            Set(jumps, "animator", frog.GetComponent<Animator>());
            Get<UnityEvent>(frog.AddComponent<InputController>(), "actionEvent").AddListener(jumps.MoveForward);
            var hedgehog = Runner("Hedgehog", -2);
            var run = hedgehog.AddComponent<HedgehogController>();
            Set(run, "animator", hedgehog.GetComponent<Animator>());
            Set(run, "maxSpeed", 0.25f);
            Get<UnityEvent>(hedgehog.AddComponent<AIController>(), "actionEvent").AddListener(run.MoveForward);
            // A finish trigger 0.2 wide and 10 tall at x=2.5, spanning both runners at y 0 and -2.
            var finish = new GameObject("Finish", typeof(BoxCollider2D), typeof(FinishLine));
            finish.transform.position = new Vector3(2.5f, 0, 0);
            finish.GetComponent<BoxCollider2D>().size = new Vector2(0.2f, 10);
            finish.GetComponent<BoxCollider2D>().isTrigger = true;
            new GameObject("Cover", typeof(Canvas), typeof(Image)).AddComponent<BlackCover>().FadeInOnEnter = false;

            var controller = new GameObject("Race");
            // Inactive while its empty tutorial, animator and result fields are set.
            controller.SetActive(false);
            var tutorial = ScriptableObject.CreateInstance<TutorialAsset>();
            Set(tutorial, "steps", new TutorialStep[0]);
            Set(controller.AddComponent<RaceController>(), "tutorial", tutorial);
            controller.AddComponent<Animator>();
            controller.AddComponent<AnimatorWrapper>();
            var race = controller.GetComponent<RaceController>();
            Set(race, "tutorialAnimator", controller);
            Set(race, "VictoryCondition", "V[24]=1");
            Set(race, "LoseCondition", "V[24]=2");
            Set(race, "teleportMap", "Town");
            Set(race, "teleportTarget", "race");
            controller.SetActive(true);
            // Puts the race service into StateManager and steps until its status is Race, with a
            // limit of 6.
            var service = StateManager.Put<RaceService>();
            Assert.True(EngineLoop.StepUntil(() => service.Status.Value == RaceStates.Race, 6));
            return service;
        }

        static void EndsIn(string result)
        {
            // Waits for the result, clicks once to move on, then checks for the Town scene with
            // "race" as the spawn point.
            Frames(150);
            Assert.True(Holds(result));
            MouseButton(0, true);
            MouseButton(0, false);
            Frames(90);
            Assert.Equal("Town", SceneManager.GetActiveScene().name);
            Assert.Equal("race", TeleportManager.Param<string>("spawnPoint"));
        }

        [Fact]
        public void TheFrogJumpingInTimeWinsTheRace()
        {
            var pad = new InputDevice("Pad");
            InputManager.AttachDevice(pad);
            var service = Race();
            // Up to eight Action1 presses, one after every 64 frames, stopping once the status
            // leaves Race.
            for (int i = 0; i < 8 && service.Status.Value == RaceStates.Race; i++)
            {
                Frames(64);
                Press(pad.Action1, true);
                Press(pad.Action1, false);
            }
            Assert.Equal(RaceStates.Win, service.Status.Value);
            EndsIn("V[24]==1");
        }

        [Fact]
        public void AFrogClickingTooEarlyStumblesAndTheHedgehogWins()
        {
            var service = Race();
            // A click every 12 frames (one down, one up, ten waiting), up to 100 times, until the
            // race ends.
            for (int i = 0; i < 100 && service.Status.Value == RaceStates.Race; i++)
            {
                MouseButton(0, true);
                MouseButton(0, false);
                Frames(10);
            }
            Assert.Equal(RaceStates.Lose, service.Status.Value);
            // Stumbling keeps the frog short of the finish at 2.5: it is expected between 0.5 and
            // 1.9.
            var frog = GameObject.Find("Frog").transform.position.x;
            Assert.True(frog > 0.5f && frog < 1.9f, "frog at " + frog);
            EndsIn("V[24]==2");
        }

        #endregion
    }
}
