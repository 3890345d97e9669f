/*
 * Read-only asset that holds a card's sprite, color and item, all set in the inspector. The
 * service compares these values against selected objects.
 */
using MimeDex.EventSystem;
using UnityEngine;

namespace Game.Fantablitz
{
    public class Card : ScriptableObject, ICard
    {
        [SerializeField] protected Sprite image;
        [SerializeField] protected Colors color;
        [SerializeField] protected Items item;

        public Sprite Image { get => image; }
        public Colors Color { get => color; }
        public Items Item { get => item; }
    }
}
