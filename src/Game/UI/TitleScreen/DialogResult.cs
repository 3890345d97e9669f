/*
 * Results a dialog can return; None is the default zero value.
 */
namespace Game.UI.TitleScreen
{
    public enum DialogResult
    {
        None,
        Confirm,
        Cancel,
    }
}
