/*
 * Lists eleven game actions, from player movement to item menus; this is the argument type of
 * IPermissionAdapter.Can.
 */
namespace Game.Abilities
{
    public enum GameAbilities
    {
        PlayerMove,
        OpenGameMenu,
        CloseGameMenu,
        StartSongSelect,
        CancelSongSelect,
        SelectSong,
        UnselectSong,
        OpenSongMenu,
        CombineItemsMode,
        OpenItemMenu,
        CloseItemMenu
    }
}
