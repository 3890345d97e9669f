namespace Game.Constants
{
    /// <summary>Names of shared sound effects, imported statically; none is named yet.</summary>
    public static class SoundFX
    {
    }
}
