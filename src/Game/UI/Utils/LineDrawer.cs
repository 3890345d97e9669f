/*
 * Declares a line drawer that pushes, pops and clears points, plus the position, anchored position
 * and scale targets of PathType.
 */
using UnityEngine;

namespace Game.UI.Utils
{
    public interface ILineDrawer
    {
        void Push(Vector2 position, bool animate = true);
        void Pop(bool animate = true);
        void Clear();
    }

    public enum PathType
    {
        Position,
        AnchoredPosition,
        Scale,
    }
}  // namespace Game.UI.Utils
