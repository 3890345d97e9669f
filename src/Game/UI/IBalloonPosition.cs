/*
 * Exposes two 2D points, an upper and a lower one, for placing a balloon.
 */
using UnityEngine;

namespace Game.UI
{
    public interface IBalloonPosition
    {
        Vector2 BalloonUpperPosition { get; }
        Vector2 BalloonLowerPosition { get; }
    }
}  // namespace Game.UI
