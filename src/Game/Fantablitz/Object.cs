/*
 * Selectable asset holding a sprite, color and item, with the same shape as Card. The game matches
 * it against the current card.
 */
using MimeDex.EventSystem;
using UnityEngine;

namespace Game.Fantablitz
{
    public class Object : ScriptableObject, ICard
    {
        [SerializeField] protected Sprite image;
        [SerializeField] protected Colors color;
        [SerializeField] protected Items item;

        public Sprite Image { get => image; }
        public Colors Color { get => color; }
        public Items Item { get => item; }
    }
}
