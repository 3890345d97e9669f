namespace Game.UI
{
    /// <summary>The cursor layers above the base cursor (layer 0).</summary>
    public static class CURSORS
    {
        /// <summary>The layer of the icon a held item or button shows beside the cursor.</summary>
        public const int BUTTON = 1;
    }
}
