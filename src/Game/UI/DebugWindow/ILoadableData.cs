/*
 * Describes debug data that has a display name and can be loaded.
 */
namespace Game.UI.DebugWindow
{
    internal interface ILoadableData
    {
        string Name { get; }
        void Load();
    }
}
