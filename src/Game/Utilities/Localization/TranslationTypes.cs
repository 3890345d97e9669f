/*
 * The kinds of text a translation entry can belong to.
 */
namespace Game.Utilities.Localization
{
    public enum TranslationTypes
    {
        Dialogue,
        Box,
        Tutorial,
        Narrator,
        Choice,
    }
}
