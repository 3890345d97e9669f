/*
 * Tracks which cursor image the jigsaw minigame shows and maps mouse or controller input to drag
 * and rotate actions. ShowCursor and HideCursor clear both static flags and reset the cursor, so
 * every show starts in the idle state. SetDragging and SetHover each change one flag and then
 * recompute the image. The instance members read the cursor's world point through the puzzle
 * service's camera and answer per-frame input queries, choosing mouse buttons or action bindings
 * by the current input mode.
 */
using UnityEngine;
using InControl;
using Game.Utilities.StateX;
using MimeDex.EventSystem;
using UnityEngine.UI;
using Game.UI;

namespace Game.Minigames.JigsawPuzzle
{
    public class JigsawCursor
    {
        /// <summary>
        /// Static, so these flags are shared by every JigsawCursor instance and by the static
        /// methods.
        /// </summary>
        static bool isHover;
        static bool isDragging;
        private readonly JigsawPuzzleService service = StateManager.Put<JigsawPuzzleService>();
        /// <summary>
        /// Recomputed on every read from the service's current camera.
        /// </summary>
        public Vector2 position => IControl.GetCursorWorldPoint(this.service.Camera);

        public static void ShowCursor() 
        {
            isHover = isDragging = false;
            CursorHelper.Instance.Reset();
            CursorHelper.Instance.SetCursor("take");
            JoypadStateManager.Instance.ShowCursor();
        }

        public static void SetDragging(bool value)
        {
            isDragging = value;
            UpdateCursorImage();
        }

        public static void SetHover(bool value)
        {
            isHover = value;
            UpdateCursorImage();
        }

        /// <summary>
        /// Dragging wins over hover: with both flags true the image is "grab"; with neither true it
        /// is "song".
        /// </summary>
        static void UpdateCursorImage()
        {
            if (isDragging)
            {
                CursorHelper.Instance.SetCursor("grab");
            }
            else if (isHover)
            {
                CursorHelper.Instance.SetCursor("take");
            }
            else
            {
                CursorHelper.Instance.SetCursor("song");
            }
        }

        public static void HideCursor() 
        {
            isHover = isDragging = false;
            CursorHelper.Instance.Reset();
            CursorHelper.Instance.Hide();
            JoypadStateManager.Instance.HideCursor();
        }

        public bool IsInputForDragStart => IControl.Mode == IControl.Modes.Mouse ?
            IControl.GetMouseButtonDown(0) : IControl.Actions.Submit.WasPressed;

        public bool IsInputForDragEnd => IControl.Mode == IControl.Modes.Mouse ?
            IControl.GetMouseButtonUp(0) : IControl.Actions.Submit.WasReleased;

        /// <summary>
        /// Mouse mode has no clockwise binding, so this is always false there.
        /// </summary>
        public bool IsInputForClockwiseRotation => IControl.Mode == IControl.Modes.Mouse ? false :
            IControl.Actions.NextInteractible.WasPressed;

        /// <summary>
        /// With a mouse, counter-clockwise fires when the right button (index 1) is released, not
        /// when it is pressed.
        /// </summary>
        public bool IsInputForCounterClockwiseRotation => IControl.Mode == IControl.Modes.Mouse ?
            IControl.GetMouseButtonUp(1) : IControl.Actions.PreviousInteractible.WasPressed;
    }
}
