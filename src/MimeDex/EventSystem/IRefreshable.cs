namespace MimeDex.EventSystem
{
    /// <summary>A component that re-reads the game state it shows when asked.</summary>
    public interface IRefreshable
    {
        void Refresh();
    }
}
