/*
 * Enumerates the jigsaw minigame's phases and tutorial steps; None aliases Opening, so both share
 * the default value zero.
 */
namespace Game.Minigames.JigsawPuzzle
{
    public enum JigsawPuzzleStates
    {
        Opening,
        None = Opening,
        Ready,
        Tutorial,
        Gameplay,
        Victory,
        Exit,
        Skip,
    }

    public enum TutorialStates
    {
        Idle,
        Dragging,
        Rotating,
        Complete,
    }
}  // namespace Game.Minigames.JigsawPuzzle
