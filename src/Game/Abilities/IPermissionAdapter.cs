/*
 * Contract that answers, for each GameAbilities value, whether that ability is permitted.
 */
namespace Game.Abilities
{
    public interface IPermissionAdapter
    {
        bool Can(GameAbilities ability);
    }
}
