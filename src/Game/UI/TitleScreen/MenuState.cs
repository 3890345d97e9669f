/*
 * Title screen menu states, with Default as the zero value.
 */
namespace Game.UI.TitleScreen
{
    public enum MenuState
    {
        Default,
        NewGameSlot,
        LoadSlot,
        Teleporting,
        Options,
        MoreGames
    }
}
