/*
 * Distinct from the map menu enum of the same name; Closed is the default value.
 */
namespace Game.UI.SongMenu
{
    // Window statuses
    public enum SongMenuStatus
    {
        Closed,
        Open,
        Collectibles,
        Lightbox
    }
}
