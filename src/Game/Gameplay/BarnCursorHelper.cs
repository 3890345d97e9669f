/*
 * Moves a cursor sprite pair to follow the pointer and shows the icon of the item currently held.
 * Each frame it hides both renderers while the game is idling or any joypad state is active.
 * Otherwise it clears both sprites, looks up the held item by ID to take its icon and glow, and
 * then places itself at the cursor's world point on the z = 0 plane plus the serialized offset.
 */
using System.Linq;
using UnityEngine;
using MimeDex.EventSystem;
using MimeDex.Extensions;
using Game;
using Game.Utilities;
using DG.Tweening;
using Spine.Unity;
using Game.UI;
using Game.Effects.Text;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace Game.Gameplay
{
    public class BarnCursorHelper : MonoBehaviour
    {
        [SerializeField]
        protected Vector3 offset;
        [SerializeField]
        protected SpriteRenderer sprite;
        [SerializeField]
        protected SpriteRenderer glow;

        // Update is called once per frame
        void Update()
        {
            bool visible = !GameStateHandler.IsIdling && JoypadStateManager.Is(JoypadStates.None);

            sprite.enabled = visible;
            glow.enabled = visible;

            if (!visible)
                return;

            int currentItem = Global<GameStateHandler>.Instance.GetItem();

            // Both sprites are cleared first, so an item ID of zero or less leaves the cursor
            // visible but with no image.
            sprite.sprite = null;
            glow.sprite = null;

            if (currentItem > 0) {
                InventoryDatabase.Item item = InventoryDatabase.Instance.Items.FirstOrDefault(i => i.ID == currentItem);
                sprite.sprite = item.Icon;
                glow.sprite = item.IconGlow;
            }

            // mouse follow
            Vector3 target = IControl.cursorWorldPoint;
            target.z = 0;

            transform.position = target + offset;
        }
    }
}
