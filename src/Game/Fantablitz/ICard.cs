/*
 * Defines Statuses with three values, Preparing, Playing and Ended, and the ICard contract
 * exposing a sprite, a colour and an item.
 */
namespace Game.Fantablitz
{
    using UnityEngine;

    public enum Statuses
    {
        Preparing,
        Playing,
        Ended
    }

    public interface ICard
    {
        Sprite Image { get; }
        Colors Color { get; }
        Items Item { get; }
    }
}
