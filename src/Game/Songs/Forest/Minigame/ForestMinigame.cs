/*
 * Defines the forest minigame's grid model: a sized grid holding eye positions and walls with
 * energy, and grid items that report their position and whether they block, can be reset and
 * notify observers. The enums give directions and the session status.
 */
using UnityEngine;

namespace Game.Songs.Forest.Minigame
{
    public enum HorizontalDirections
    {
        None,
        Left,
        Right,
        Both,
    }

    public interface IEyesGrid
    {
        int Width { get; }
        int Height { get; }
        Vector2Int[] Eyes { get; }
        IWall[] Walls { get; }
    }

    public interface IGridItem : System.IObservable<IGridItem>, System.IDisposable
    {
        Vector2Int Position { get; }
        bool IsBlocking();

        void Reset();
    }

    /// <summary>
    /// Null takes the value zero, so an unset status reads as Null.
    /// </summary>
    public enum Statuses
    {
        Null,
        Preparing,
        Tutorial,
        Playing,
        Failure,
        Success,
        Exit,
        Skip,
    }

    public interface IWall
    {
        Vector2Int Position { get; }
        int Energy { get; }
    }

    public enum VerticalDirections
    {
        None,
        Top,
        Bottom,
        Both,
    }

}  // namespace Game.Songs.Forest.Minigame
