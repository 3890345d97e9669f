namespace MimeDex.EventSystem
{
    /// <summary>An object that puts itself at a stored position while its condition holds.</summary>
    public interface IPositionStore
    {
        bool IsRunning { get; }
    }
}
