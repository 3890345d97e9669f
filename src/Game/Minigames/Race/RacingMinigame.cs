/*
 * Declares a runner's forward-move contract and the race minigame's phases, ending in a win or a
 * loss.
 */
namespace Game.Minigames.Race
{
    public interface IMovableRunner
    {
        void MoveForward();
    }

    public enum RaceStates
    {
        Tutorial,
        Countdown,
        Race,
        Win, 
        Lose,
    }
}  // namespace Game.Minigames.Race
