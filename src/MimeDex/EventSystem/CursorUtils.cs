/*
 * Cursor helpers: a check for whether the cursor is over UI, and a 2D raycast from the main camera
 * through the cursor that reports whether the given object was hit.
 */
using MimeDex.EventSystem;
using UnityEngine;

namespace MimeDex.EventSystem
{
    public static class CursorUtils
    {
        public static bool IsOverUI => EventSystemUtilities.IsOverUI;

        public static bool IsOverlapping(GameObject gameObject)
        {
            return Physics2D.GetRayIntersection(Camera.main.ScreenPointToRay(global::IControl.cursorPosition)).transform == gameObject.transform;
        }
    }
}
