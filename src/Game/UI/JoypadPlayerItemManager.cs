/*
 * Shows an item's icon over the player sprite when SEE_PLAYER_ITEM arrives, and hides it on
 * HIDE_PLAYER_ITEM or when a game-state change finds no held item. It is active only in joypad
 * mode: input changes toggle the component, and Update fades the canvas group with the game's idle
 * state.
 */
namespace Game.UI
{
	using System.Linq;
	using DG.Tweening;
	using MimeDex.EventSystem;
	using MimeDex.Extensions;
	using UnityEngine;
	using UnityEngine.UI;

	public class JoypadPlayerItemManager : MonoBehaviour
	{
		[Header("Configuration")]
		[SerializeField]
		protected float inactiveIconAlpha = .5f;
		[SerializeField]
		protected float iconScaleTime = .15f;
		[Tooltip("Used when an event is starting")]
		[SerializeField]
		protected float iconDisableAlphaSpeed = 10f;

		[SerializeField]
		protected AnchorUIToWorld iconAnchor;
		[SerializeField]
		protected Image iconGlow;
		[SerializeField]
		protected Image icon;

		[SerializeField]
		protected CanvasGroup canvasGroup;

		private void Start()
		{
			// Input changes are followed for the whole lifetime, not just while enabled, since
			// they are what re-enables this component.
			IControl.OnInputChanged += OnInputChanged;
		}

		private void OnDestroy()
		{
			IControl.OnInputChanged -= OnInputChanged;
		}

		private void OnEnable()
		{
			// Game events and state changes are followed only while enabled, so keyboard mode
			// ignores them.
			GameEventBus.OnEvent += OnGameEvent;
			GameStateHandler.StateChanged += OnStateChanged;
		}

		private void OnDisable()
		{
			GameEventBus.OnEvent -= OnGameEvent;
			GameStateHandler.StateChanged -= OnStateChanged;
		}

		private void OnStateChanged(GAMESTATES value, GAMESTATES oldValue)
		{
			if (Global<GameStateHandler>.Instance.GetItem() <= 0) this.HidePlayerItem();
		}

		private void OnInputChanged()
		{
			this.enabled = IControl.Mode == IControl.Modes.Joypad;
			// Called directly because a disabled component gets no Update, so switching to
			// keyboard still zeroes the alpha at once.
			Update();
		}

		private void OnGameEvent(GameEventBus.EventNames eventName, Params parameters)
		{
			if (eventName == GameEventBus.EventNames.SEE_PLAYER_ITEM)
			{
				ShowPlayerItem(parameters.Get<int>("id"));
			}
			else if (eventName == GameEventBus.EventNames.HIDE_PLAYER_ITEM)
			{
				HidePlayerItem();
			}
		}

		private void ShowPlayerItem(int itemID)
		{
			var item = InventoryDatabase.Instance.Items.FirstOrDefault(i => i.ID == itemID);
			if (item.IsPreviewable) return;

			this.iconAnchor.gameObject.SetActive(true);
			this.icon.sprite = item.Icon;
			this.iconGlow.sprite = item.IconGlow;
			this.iconAnchor.SetSubject(Globals.PlayerSprite);
		}

		private void HidePlayerItem()
		{
			this.iconAnchor.gameObject.SetActive(false);
		}

		private void Update()
		{
			// Keyboard mode and HIDDEN cut the alpha to 0 at once; otherwise it fades toward 0
			// when idling and toward 1 otherwise.
			if (IControl.Mode == IControl.Modes.Keyboard)
			{
				canvasGroup.alpha = 0f;
				return;
			}
			else if (JoypadStateManager.Is(JoypadStates.HIDDEN))
			{
				canvasGroup.alpha = 0f;
				return;
			}

			var a = GameStateHandler.IsIdling ? 0 : 1;
			this.canvasGroup.alpha = Mathf.MoveTowards(this.canvasGroup.alpha, a, Time.deltaTime * this.iconDisableAlphaSpeed);
		}
	}
}
