/*
 * Drives the input layer with simulated mouse, joypad and frame steps and checks what follows. A
 * click sends the player walking to the clicked world point with the tap marker there, and two
 * quick clicks make it run. The last device used sets IControl.Mode and which hint components are
 * enabled. WaitForInput ends only on a press made after it started, and a mode change resets the
 * joypad state. Helpers build a camera, perform a full click, press a pad, and compare positions
 * within a tolerance.
 */
using Game.Player;
using Game.UI;
using Game.Utilities;
using InControl;
using MimeDex.EventSystem;
using MimeDex.Extensions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>The input: the mode set by the last device used, the player's walk to a click, the joypad's state.</summary>
    public class InputTests : EngineTest
    {
        static Camera MakeCamera()
        {
            // Tagged MainCamera so Camera.main finds it, and set at z = -10 so world points at z =
            // 0 lie in front of it and convert to on-screen coordinates.
            var go = new GameObject("Main Camera") { tag = "MainCamera" };
            go.transform.position = new Vector3(0, 0, -10);
            return go.AddComponent<Camera>();
        }

        static void Click(Camera camera, Vector2 world)
        {
            // The press and the release each get their own frame, so code that polls button-down
            // and button-up sees both.
            EngineLoop.SetMousePosition(camera.WorldToScreenPoint(world));
            EngineLoop.SetMouseButton(0, true);
            Frames(1);
            EngineLoop.SetMouseButton(0, false);
            Frames(1);
        }

        /// <summary>
        /// The 0.15-unit tolerance absorbs the agent stopping just short of its target.
        /// </summary>
        static void AssertAt(Vector2 expected, GameObject go) => Assert.True(Vector2.Distance(expected, go.transform.position) < 0.15f, go.name + " at " + go.transform.position);

        static InputDevice PressPad()
        {
            // The pad is returned with Action1 still held, so a caller can release it and press
            // again.
            var pad = new InputDevice("Pad");
            InputManager.AttachDevice(pad);
            pad.Action1.SetPressed(true);
            Frames(1);
            return pad;
        }

        [Fact]
        public void ThePlayerWalksToAClickAndRunsToADoubleClick()
        {
            var camera = MakeCamera();
            var lucy = new GameObject("Lucy");
            lucy.AddComponent<PolyNavAgent>();
            var facing = lucy.AddComponent<CharacterMovementController>();
            lucy.AddComponent<PlayerController>();
            lucy.AddComponent<PlayerRunning>();
            lucy.AddComponent<PlayerMouseController>();
            var marker = new GameObject("Tap");
            marker.AddComponent<Animator>();
            marker.AddComponent<TouchHandler>();
            // Gives the components start-up frames before any input arrives.
            Frames(30);

            Click(camera, new Vector2(3, 0));
            Frames(30);
            // Thirty frames after the click the player is short of x = 3, so the move is gradual
            // and not a jump.
            Assert.True(lucy.transform.position.x < 3, "still walking after half a second");
            Frames(30);
            // After 60 frames both the player and the tap marker sit at the clicked point.
            AssertAt(new Vector2(3, 0), lucy);
            AssertAt(new Vector2(3, 0), marker);
            Assert.Equal(Directions.Right, facing.CurrentDirection);

            Click(camera, new Vector2(-3, 0));
            // Three frames between the clicks, plus the frames inside each Click, is close enough
            // to count as a double click, so running starts at once.
            Frames(3);
            Click(camera, new Vector2(-3, 0));
            Assert.True(facing.IsRunning);
            // Fifty-five frames cover 6 units running, where walking needed more than 30 frames
            // for 3.
            Frames(55);
            AssertAt(new Vector2(-3, 0), lucy);
            Assert.Equal(Directions.Left, facing.CurrentDirection);
            // Facing left is shown by mirroring the x scale.
            Assert.True(lucy.transform.localScale.x < 0);
            Assert.False(facing.IsRunning);
        }

        [Fact]
        public void ComponentsFollowTheDeviceLastUsed()
        {
            var hints = new GameObject("Hints");
            // Kept inactive until the variants are configured, so the component first enables with
            // its list in place.
            hints.SetActive(false);
            var mouseHint = hints.AddComponent<Image>();
            var padHint = new GameObject("PadHint").AddComponent<Image>();
            var variants = hints.AddComponent<ComponentVariants>();
            var mouse = new ComponentConfigurations();
            Set(mouse, "configurations", GameConfigurations.Mouse);
            Set(mouse, "component", mouseHint);
            var joypad = new ComponentConfigurations();
            Set(joypad, "configurations", GameConfigurations.Joypad);
            Set(joypad, "component", padHint);
            var touchHint = new GameObject("TouchHint").AddComponent<Image>();
            var touch = new ComponentConfigurations();
            Set(touch, "configurations", GameConfigurations.Touch);
            Set(touch, "component", touchHint);
            Set(variants, "configurations", new[] { mouse, joypad, touch });
            hints.SetActive(true);
            // Before any device is used, the mouse entry is the one enabled.
            Assert.True(mouseHint.enabled);
            Assert.False(padHint.enabled || touchHint.enabled);

            PressPad();
            Assert.Equal(IControl.Modes.Joypad, IControl.Mode);
            Assert.False(mouseHint.enabled || touchHint.enabled);
            Assert.True(padHint.enabled);

            // Moving the mouse without clicking is enough to switch back.
            EngineLoop.SetMousePosition(new Vector2(200, 100));
            Frames(1);
            Assert.Equal(IControl.Modes.Mouse, IControl.Mode);
            Assert.True(mouseHint.enabled);
            Assert.False(padHint.enabled);
        }

        [Fact]
        public void WaitingForInputTakesOnlyAPressMadeAfterIt()
        {
            var first = IControl.WaitForInput();
            // A true MoveNext means it is still waiting. The pad press then ends it.
            Assert.True(first.MoveNext());
            var pad = PressPad();
            Assert.False(first.MoveNext());

            // Started while Action1 is still held from the last press, so holding alone doesn't
            // finish it. Only a release and a new press do.
            var second = IControl.WaitForInput();
            Assert.True(second.MoveNext());
            Frames(1);
            Assert.True(second.MoveNext());
            pad.Action1.SetPressed(false);
            Frames(1);
            pad.Action1.SetPressed(true);
            Frames(1);
            Assert.False(second.MoveNext());
        }

        [Fact]
        public void AChangeOfInputModeBringsTheJoypadBackToFreePlay()
        {
            var joypad = Global<JoypadStateManager>.Instance;
            joypad.Init();
            // Init starts in MOUSE_AND_KEYBOARD. SONGPLAYER and a shown cursor are then set so the
            // reset of both can be seen.
            Assert.True(JoypadStateManager.Is(JoypadStates.MOUSE_AND_KEYBOARD));
            joypad.State = JoypadStates.SONGPLAYER;
            joypad.ShowCursor();

            // Switching to the pad changes the input mode, which returns the state to Idle and
            // hides the cursor.
            PressPad();

            Assert.True(JoypadStateManager.Is(JoypadStates.Idle));
            Assert.False(joypad.IsCursorVisible);
        }
    }
}
