/*
 * Enumerates button layouts, song statuses and movement directions; Initialized is an alias of
 * Preparing.
 */
using Game.Minigames.Race;

namespace Game.Songs.Children
{

    public enum ButtonOrientation
    {
        Horizontal,
        Vertical,
        Both,
        None
    }

    public enum Statuses
    {
        Preparing,
        Initialized = Preparing,
        Tutorial,
        Started,
        Completed,
        Failed,
        Skip
    }

    /// <summary>
    /// The values are explicit and not consecutive, so any int cast to this type must match them;
    /// None stays zero.
    /// </summary>
    public enum MovementDirection
    {        
        None,
        Up=8,
        Down=2,
        Left=4,
        Right=6,
    }

}
  // Namespace Game.Songs.Children
