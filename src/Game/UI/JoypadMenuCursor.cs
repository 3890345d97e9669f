/*
 * Moves a single menu cursor toward the RectTransform last handed to Register, plus an offset.
 * Activate and Deactivate scale the cursor in and out, and Update glides it each frame to the
 * target converted into canvas space. Outside joypad mode it still records targets but neither
 * animates nor moves.
 */
namespace Game.UI
{
	using DG.Tweening;
	using UnityEngine;
	using UnityEngine.UI;

	[RequireComponent(typeof(RectTransform))]
	public class JoypadMenuCursor : MonoBehaviour
	{
		private static JoypadMenuCursor _instance;
		/// <summary>
		/// OnEnable sets the cached instance and OnDisable clears it; the getter searches the scene
		/// only while the cache is empty.
		/// </summary>
		public static JoypadMenuCursor Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = FindObjectOfType(typeof(JoypadMenuCursor)) as JoypadMenuCursor;
				}
				return _instance;
			}
		}

		private RectTransform rectTransform;
		private Canvas canvas;
		private CanvasScaler canvasScaler;
		private RectTransform canvasRect;

		private RectTransform destinationRect;
		private Vector2 offset;

		private bool active;
		private Tweener activateTweener;
		private Tweener loopTweener;

		private void OnEnable()
		{
			_instance = this;
		}

		private void OnDisable()
		{
			_instance = null;
			this.destinationRect = null;
		}

		public void Activate()
		{
			if (IControl.Mode != IControl.Modes.Joypad) return;

			this.activateTweener?.Kill();
			this.loopTweener?.Kill();

			this.active = true;
			// Grows to full scale with overshoot in 0.3 s, then pulses between 1 and 1.1 forever;
			// both earlier tweens are killed above so they can't overlap.
			this.activateTweener = this.rectTransform
				.DOScale(1, .3f).SetEase(Ease.OutBack)
				.OnComplete(() => loopTweener = this.rectTransform
					.DOScale(1.1f, 1).SetLoops(-1, LoopType.Yoyo)
					.SetEase(Ease.InOutQuad)
				)
			;

			if (this.destinationRect != null)
			{
				// Jumps straight to the target so the cursor doesn't slide in from its old spot.
				this.rectTransform.anchoredPosition = this.GetDestination();
			}
		}

		public void Deactivate()
		{
			if (IControl.Mode != IControl.Modes.Joypad) return;

			this.activateTweener?.Kill();
			this.loopTweener?.Kill();

			this.active = false;
			this.activateTweener = this.rectTransform.DOScale(0, .3f).SetEase(Ease.InBack);
		}

		private void Start()
		{
			this.rectTransform = GetComponent<RectTransform>();
			this.canvas = GetComponentInParent<Canvas>();
			this.canvasScaler = this.canvas.GetComponent<CanvasScaler>();
			this.canvasRect = this.canvas.GetComponent<RectTransform>();
		}

		private void Update()
		{
			if (IControl.Mode != IControl.Modes.Joypad) return;
			if (this.destinationRect == null || !this.active) return;

			var destination = this.GetDestination();
			// Speed scales with the reference height: at 1080 that is 3240 canvas units per
			// second.
			this.rectTransform.anchoredPosition = Vector2.MoveTowards(this.rectTransform.anchoredPosition, destination, this.canvasScaler.referenceResolution.y * Time.deltaTime * 3f);
		}

		private Vector2 GetDestination()
		{
			var cam = this.canvas.worldCamera ?? Camera.main;
			// The target's world position goes to screen space and then into the canvas rect's
			// local space, using the canvas camera or else the main camera.
			var destination = cam.WorldToScreenPoint(this.destinationRect.position);

			RectTransformUtility.ScreenPointToLocalPointInRectangle(this.canvasRect, destination, cam, out var canvasDest);
			return canvasDest + this.offset;
		}

		public void Register(RectTransform otherRect, Vector2 offset)
		{
			this.destinationRect = otherRect;
			this.offset = offset;
		}

		public void Unregister(RectTransform otherRect)
		{
			if (this.destinationRect == otherRect)
			{
				this.destinationRect = null;
			}
		}
	}
}
