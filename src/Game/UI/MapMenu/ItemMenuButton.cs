/*
 * Toggles the items menu from its button. In joypad mode a click counts only in the Game or
 * Handheld joypad states. Each direction must pass its Guard ability check before the matching
 * UnityEvent fires and the sprite swaps, and only then does Menu.OpenClose run. Update re-syncs
 * the sprite with Menu.Open every frame, so the icon also follows opens and closes made elsewhere.
 */
using MimeDex.EventSystem;
using MimeDex.Extensions;
using Game.Abilities;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Game.UI.MapMenu
{
	public class ItemMenuButton : MonoBehaviour
	{
		[SerializeField] protected UnityEvent OnOpen;
		[SerializeField] protected UnityEvent OnClose;
		[SerializeField] protected Sprite OpenedSprite;
		[SerializeField] protected Sprite ClosedSprite;
		[SerializeField] protected Image ButtonImage;
		[SerializeField] protected ItemsMapMenu Menu;

		public void HandleClick()
		{
			if (IControl.Mode == IControl.Modes.Joypad) {
				switch (Global<JoypadStateManager>.Instance.State) {
					case JoypadStates.Game:
					case JoypadStates.Handheld:
						break;
					default:
						return;
				}
			}

			if (Menu.Open)
			{
				if (!Guard.Can(GameAbilities.CloseItemMenu))
					return;
				
				OnClose.Invoke();
				ButtonImage.sprite = ClosedSprite;
			}
			else
			{
				if (!Guard.Can(GameAbilities.OpenItemMenu))
					return;
				
				OnOpen.Invoke();
				ButtonImage.sprite = OpenedSprite;
			}
			Menu.OpenClose();
		}

		private void Update()
		{
			ButtonImage.sprite = Menu.Open ? OpenedSprite : ClosedSprite;
		}
	}
}
