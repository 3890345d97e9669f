/*
 * Keeps a persistent on-screen cursor that follows IControl.cursorPosition and hides the system
 * pointer. Cursor images are stacked as layers held by the CursorPool on the same object.
 * SetCursor and UnsetCursor fill or hide a layer unless a lock is set. Pausing, input changes and
 * Show/Hide set the target alpha, and Update fades the CanvasGroup toward it while moving the
 * cursor. Each scene change calls Reset, which drops the lock, destroys the layers and reinstalls
 * the "default" cursor.
 */
using System;
using DG.Tweening;
using MimeDex.EventSystem;
using MimeDex.Extensions;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Game.UI
{
	[RequireComponent(typeof(CursorPool))]
	[Prefab("CursorHelper")]
	public class CursorHelper : GlobalBehaviour<CursorHelper>
	{
		/// <summary>
		/// Caps the larger side of a cursor image: a 128x64 sprite gets a 100x100 image, and
		/// preserveAspect keeps its shape.
		/// </summary>
		private const float MAX_CURSOR_SIZE = 100;

		[Header("References")]
		[SerializeField] public CanvasGroup CanvasGroup;
		[SerializeField] public RectTransform CursorElement;
		
		[Header("Cursor positions")]
		[Obsolete]
		[SerializeField] public CursorDataDictionary CursorAnchors;

	    /// <summary>
	    /// Invoked at the end of every Reset.
	    /// </summary>
	    public static Action OnReset = () => {};

		/// <summary>
		/// Any non-null string locks; the value itself is not read.
		/// </summary>
		private string lockedCursor;
		private CursorPool pool;

		public bool IsLocked => lockedCursor != null;
		private bool Visible { get; set; }
		private float targetCursorAlpha = 1f;

		public void Awake()
		{
			pool = GetComponent<CursorPool>();
			// Each subscription here is removed in OnDestroy.
			SceneManager.activeSceneChanged += OnSceneChanged;
			IControl.OnInputChanged += OnInputChanged;
			GameStateHandler.StateChanged += GameStateHandler_StateChanged;
			GameEventBus.OnEvent += GameEventBus_OnEvent;
			// Reset uses the pool, so it comes after the pool is fetched.
			Reset();
			DontDestroyOnLoad(gameObject);
			// Blame Unity for this core feature; users have the right to know they will need to turn it off, not the other way around.
			UnityEngine.Cursor.visible = false;
		}

		private void OnDestroy() {
			SceneManager.activeSceneChanged -= OnSceneChanged;
			IControl.OnInputChanged -= OnInputChanged;
			GameStateHandler.StateChanged -= GameStateHandler_StateChanged;
			GameEventBus.OnEvent -= GameEventBus_OnEvent;
		}

		private void OnSceneChanged(Scene oldScene, Scene newScene)
		{
			Reset();
		}

		private void GameStateHandler_StateChanged(GAMESTATES value, GAMESTATES oldValue)
		{
			// Only transitions into or out of PAUSED change visibility.
			if(oldValue != GAMESTATES.PAUSED && value == GAMESTATES.PAUSED) { 
				Hide();
			} else if(oldValue == GAMESTATES.PAUSED && value != GAMESTATES.PAUSED) { 
				Show();
			}
		}

		private void GameEventBus_OnEvent(GameEventBus.EventNames name, Params param)
		{
			if (name == GameEventBus.EventNames.ShowCutsceneImage) { 
				// A cutscene image hides the CURSORS.BUTTON layer.
				UnsetCursor(CURSORS.BUTTON);
			}
		}

		private void OnInputChanged()
		{
			UpdateCursorVisibility();
			UpdatePosition();
		}

		private void UpdateCursorVisibility() {
			// Hiding zeroes the alpha at once; showing only sets the target, which Update fades
			// toward.
			if(Visible) { 
				targetCursorAlpha = 1;
			} else {
				targetCursorAlpha = 0;
				CanvasGroup.alpha = 0;
			}
		}

		private void OnApplicationFocus()
		{
			// Blame Unity for this core feature; users have the right to know they will need to turn it off, not the other way around.
			UnityEngine.Cursor.visible = false;
		}

		/// <summary>
		/// While locked, SetupCursorLayer ignores every change until UnlockCursor or Reset.
		/// </summary>
		public void LockCursor(string value = "some")
		{
			lockedCursor = value;
		}

		public void UnlockCursor()
		{
			lockedCursor = null;
		}

		public void SetCursor(string cursorName, int layer = 0)
		{
			// A null name hides the layer; other names go through the pool's cache.
			SetupCursorLayer(cursorName != null ? pool.CursorByName(cursorName) : null, layer);
		}

		public void SetCursor(OnScreenCursor cursor, int layer = 0)
		{
			SetupCursorLayer(cursor, layer);
		}

		public Image GetCursorSprite(int layer = 0) {
			return pool.GetCursorSprite(layer);
		}

		public void UnsetCursor(int layer = 0)
		{
			SetupCursorLayer(null, layer);
		}

		public void Reset()
		{
			if(lockedCursor != null) { 
				lockedCursor = null;
			}
			Show();
			// Destroys every layer image; SetCursor then creates layer 0 again.
			pool.Clear();
			SetCursor("default");
	        OnReset();
		}

		public void Hide()
		{
			Visible = false;
			UpdateCursorVisibility();
			// Calling Update directly applies the change this frame rather than the next.
			Update();
		}

		public void Show()
		{
			Visible = true;
			UpdateCursorVisibility();
			Update();
		}

		void Update()
		{
			// In non-mouse modes the cursor neither fades nor moves while the joypad cursor is
			// hidden.
			if(IControl.Mode != IControl.Modes.Mouse && !Global<JoypadStateManager>.Instance.IsCursorVisible) { 
				return;
			}

			// The alpha moves 4 units per second, so a fade from 0 to 1 takes 0.25 s.
			if(!Visible) { 
				return;
			}

			// Reveal cursor
			CanvasGroup.alpha = Mathf.MoveTowards(CanvasGroup.alpha, targetCursorAlpha, Time.deltaTime * 4f);

			UpdatePosition();
		}

		/// <summary>
		/// The cursor scale follows screen height: 1080 gives 1.35.
		/// </summary>
		private void UpdatePosition() {
			Vector3 actual = IControl.cursorPosition;

			// Scale in screen
			CursorElement.localScale = Vector3.one * (Screen.height / 800f);
			CursorElement.anchoredPosition = actual;
		}

		private void SetupCursorLayer(OnScreenCursor cursor, int layer)
		{
			if(lockedCursor != null) { 
				return;
			}

			// The layer image is created even when it is about to be hidden.
			Image image = pool.GetOrAllocateSprite(layer, CursorElement);

			if (cursor == null) {
				image.enabled = false;
				return;
			}

			// Top-left pivot, so the offset below moves the hotspot onto the cursor point.
			image.rectTransform.pivot = new Vector2(0, 1);

			if (cursor.Texture != null) {
				Vector2 scale = cursor.Texture.rect.size;
				float size = Mathf.Min(MAX_CURSOR_SIZE, Mathf.Max(scale.x, scale.y));

				image.rectTransform.sizeDelta = new Vector2(size, size);
				// Example: the percent offset (0.5, -0.5) at size 64 gives (-32, 32), centring the
				// image on the point; other offsets are used as pixels.
				image.rectTransform.anchoredPosition = cursor.IsOffsetPercent ? -cursor.Offset * size : -cursor.Offset;
				image.enabled = true;
				image.sprite = cursor.Texture;
			} else {
				// A cursor without a sprite leaves the layer image as it was.
				Debug.LogWarningFormat(this, "Missing graphics for: {0}", cursor);
			}
		}
	}
}
