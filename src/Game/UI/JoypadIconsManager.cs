/*
 * Keeps one pooled icon over each map event that JoypadStateManager registers, and takes it away
 * again on unregister or clear. The MapEvent-to-Image dictionary is the shared state: register and
 * unregister add and remove entries, selection recolors them, and game-state changes refresh their
 * sprites from CursorPool. Update fades the whole canvas group and reports whether more than one
 * icon is live.
 */
namespace Game.UI
{
	using System.Collections.Generic;
	using DG.Tweening;
	using MimeDex.EventSystem;
	using MimeDex.Extensions;
	using Game.UI.Utils;
	using UniRx;
	using UnityEngine;
	using UnityEngine.SceneManagement;
	using UnityEngine.UI;

	[RequireComponent(typeof(CursorPool))]
	public class JoypadIconsManager : MonoBehaviour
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
		protected GameObject iconPrefab;
		[SerializeField]
		protected CanvasGroup canvasGroup;

		[Header("Events")]
		[SerializeField]
		protected BooleanUnityEvent OnMultipleIcons;

		private ObjectPool<Image> pool;
		private readonly Dictionary<MapEvent, Image> mapEventIcons = new Dictionary<MapEvent, Image>();
		private CursorPool cursorPool;

		private float appearTime;
		/// <summary>
		/// True for 0.5 seconds after SetAppearDelay, and Update holds the target alpha at 0 for
		/// that window.
		/// </summary>
		public bool HasAppearDelay => (Time.time - appearTime) < 0.5f;

		private void Start()
		{
			this.pool = new ObjectPool<Image>(3, this.iconPrefab, this);
			this.cursorPool = GetComponent<CursorPool>();

			SetAppearDelay();

			JoypadStateManager.OnRegister += OnRegister;
			JoypadStateManager.OnUnregister += OnUnregister;
			JoypadStateManager.OnSelect += OnSelect;
			JoypadStateManager.OnClear += OnClear;

			GameStateHandler.StateChanged += OnStateChanged;
			SceneManager.activeSceneChanged += OnSceneChanged;
		}

		private void OnDestroy()
		{
			JoypadStateManager.OnRegister -= OnRegister;
			JoypadStateManager.OnUnregister -= OnUnregister;
			JoypadStateManager.OnSelect -= OnSelect;
			JoypadStateManager.OnClear -= OnClear;

			GameStateHandler.StateChanged -= OnStateChanged;
			SceneManager.activeSceneChanged -= OnSceneChanged;
		}

		/// <summary>
		/// Sprites are refreshed on the next frame, not inside the callback; TakeUntilDisable drops
		/// the pending refresh if this component is disabled first.
		/// </summary>
		private void OnStateChanged(GAMESTATES value, GAMESTATES oldValue) => Observable.NextFrame().TakeUntilDisable(this).Subscribe(UpdateIcons);

		private void SetAppearDelay()
		{
			this.canvasGroup.alpha = 0f;
			this.appearTime = Time.time;
		}

		private void OnSceneChanged(Scene arg0, Scene arg1)
		{
			SetAppearDelay();
		}

		private void UpdateIcons(UniRx.Unit u)
		{
			foreach (var icon in mapEventIcons)
			{
				var mapEvent = icon.Key;
				var ico = icon.Value;

				// The sprite is looked up anew from the event's current IconID.
				var name = MapEvent.ICONS[mapEvent.IconID];
				ico.sprite = cursorPool.CursorByName(name).Texture;
			}
		}

		private void OnRegister(MapEvent mapEvent)
		{
			var ico = AllocateIcon(mapEvent.transform);
			var name = MapEvent.ICONS[mapEvent.IconID];
			// Only the currently selected event gets a fully opaque icon; the rest get
			// inactiveIconAlpha, 0.5 by default.
			ico.color = Global<JoypadStateManager>.Instance.current == mapEvent ? Color.white : new Color(1, 1, 1, inactiveIconAlpha);
			ico.sprite = cursorPool.CursorByName(name).Texture;

			this.mapEventIcons.Add(mapEvent, ico);
		}

		private void OnUnregister(MapEvent mapEvent)
		{
			var ico = this.mapEventIcons[mapEvent];
			FreeIcon(ico);
			this.mapEventIcons.Remove(mapEvent);
		}

		private Image AllocateIcon(Transform parent)
		{
			var pawn = pool.Allocate();

			pawn.rectTransform.localScale = Vector2.zero;
			pawn.rectTransform.DOScale(1f, iconScaleTime);

			// The icon grows from zero scale to 1 over iconScaleTime, and it anchors to the
			// event's first child when there is one, else to the event object itself.
			pawn.GetComponent<AnchorUIToWorld>().SetSubject(parent.childCount > 0 ? parent.GetChild(0).gameObject : parent.gameObject);

			return pawn;
		}

		private Image FreeIcon(Image icon)
		{
			// Killing running tweens first stops an unfinished grow-in before the shrink starts;
			// the icon goes back to the pool only once the shrink completes.
			icon.rectTransform.DOKill();
			icon.rectTransform
				.DOScale(0f, iconScaleTime)
				.OnComplete(() => pool.Free(icon))
			;

			return icon;
		}

		private void OnSelect(MapEvent mapEvent)
		{
			if (mapEvent == null) return;

			foreach (var icon in this.mapEventIcons)
			{
				icon.Value.color = icon.Key == mapEvent ? Color.white : new Color(1, 1, 1, inactiveIconAlpha);
			}
		}

		private void OnClear()
		{
			foreach (var icon in this.mapEventIcons)
			{
				pool.Free(icon.Value);
			}

			this.mapEventIcons.Clear();
		}

		private void Update()
		{
			// Target alpha is 0 while idling, when the joypad isn't FREE, in keyboard mode, or
			// during the appear delay. MoveTowards moves at iconDisableAlphaSpeed per second, so
			// the default of 10 fades fully in 0.1 seconds.
			var a = GameStateHandler.IsIdling ||
				!JoypadStateManager.Is(JoypadStates.FREE) ||
				IControl.Mode == IControl.Modes.Keyboard ||
				this.HasAppearDelay
			? 0 : 1;

			this.canvasGroup.alpha = Mathf.MoveTowards(this.canvasGroup.alpha, a, Time.deltaTime * this.iconDisableAlphaSpeed);

			this.OnMultipleIcons.Invoke(this.mapEventIcons.Count > 1);
		}
	}
}
