/*
 * Map menu entry states; Game.UI.SongMenu declares another enum named SongMenuStatus.
 */
namespace Game.UI.MapMenu
{
    public enum SongMenuStatus
    {
        Base,
        Active,
        Inactive,
        Hover,
    }
}
