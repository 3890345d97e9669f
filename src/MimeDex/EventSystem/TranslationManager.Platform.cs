namespace MimeDex.EventSystem
{
    public partial class TranslationManager
    {
        /// <summary>The key's variant for the input mode (key_joypad, key_mouse) when the table has that term, else the key.</summary>
        public static string TranslationByPlatform(TranslationManager manager, string key)
        {
            var variant = key + (IControl.Mode == IControl.Modes.Joypad ? "_joypad" : "_mouse");
            return HasTerm(variant) ? variant : key;
        }
    }
}
