/*
 * Shows one on-screen tutorial step. It darkens the screen except for spotlight holes, blocks
 * clicks, places a text box with a tab beside the first spotlight, waits for the expected input or
 * event, then animates everything away. ShowOnScreen drives this as a coroutine and moves Status
 * through Appear, Waiting, Disappear and None. RunRadiusTweener changes one shared array of
 * spotlight shader parameters in place and pushes it to SpotlightController on every tween update.
 * The game is paused during the step unless the ignoreState option is set.
 */
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using MimeDex.EventSystem;
using MimeDex.Extensions;
using Game.Effects;
using Game.Utilities;
using System.Collections;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Game.UI {
	/// <summary>
	/// Manages the tutorial, so it can show step by step or focus a spotlight.
	/// </summary>
	public class TutorialManager : Singleton<TutorialManager> {

		[SerializeField]
		protected RectTransform Panel;

		[SerializeField]
		protected TextMeshProUGUI TextComponent;
		[SerializeField]
		protected RectTransform TextGroupComponent;
		[SerializeField]
		protected Image TabComponent;

		[SerializeField]
		[Required("$name$ is <b>required</b>.")]
		protected UISpotlightController SpotlightController;

		[Header("Click Blocker")]
		[SerializeField]
		protected RectTransform TopBlocker;
		[SerializeField]
		protected RectTransform BottomBlocker;
		[SerializeField]
		protected RectTransform LeftBlocker;
		[SerializeField]
		protected RectTransform RightBlocker;

		[SerializeField]
		protected UnityEventSequence TextAppear;
		[SerializeField]
		protected UnityEventSequence TextDisappear;

		/// <summary>
		/// Holds the last GameEventBus event seen while waiting for a specific event. It is reset
		/// to Invalid before subscribing, so an older event cannot end the wait.
		/// </summary>
		GameEventBus.EventNames lastEvent = GameEventBus.EventNames.Invalid;

		const float TAB_OFFSET = 50f;
		/// <summary>
		/// Upper limit, in canvas units, for the text width computed in SetTextPosition.
		/// </summary>
		const float MAX_TEXTBOX_SIZE = 800f;

		/// <summary>
		/// Current phase of the step; it is None when no step is showing.
		/// </summary>
		public TutorialStatus Status { get; private set; }

		/// <summary>
		/// Builds a one-element spotlight array from the given radius, position and anchor, then
		/// runs the main overload.
		/// </summary>
		public IEnumerator ShowOnScreen(string text, float radius, Vector2 position, Vector2 anchor, GameEventBus.EventNames expectedEvent, Params options = null) {
			return ShowOnScreen(text, new Spotlight[] { new Spotlight() {
				radius = radius,
				position = position,
				anchor = anchor,
			} }, expectedEvent, options);
		}

		public IEnumerator ShowOnScreen(string text, Spotlight[] spotlights, GameEventBus.EventNames expectedEvent, Params options = null) {
			Status = TutorialStatus.Appear;
	 
			// Missing options default to a tab scale of 1 with game-state pausing on. The options
			// textRadius, textPosition, textWidth and textAlign stay optional and are tested with
			// Has.
			options = Params.Default(options,
				"tabScale", 1f,
				"ignoreState", false
			);

			float tabScale = options.Get<float>("tabScale");
			bool ignoreState = options.Get<bool>("ignoreState");

			// calculate scaler and blocker based on canvas size
			Vector2 canvasSize = Panel.GetComponentInParent<CanvasScaler>().referenceResolution;
			// The scaler stays at 1, so the shader size starts at 2, the pulse grows to 1.05 times
			// each spotlight's size, and the closing tween ends at 2.
			float scaler = 1f;

			// determine the correct aspect ratio, so we would not see stretched circle when animating
			var limitedSize = AspectRatioLimiter.LimitSize(DefaultAspectRatios.ASPECT_RATIO_16_9);

			Panel.gameObject.SetActive(true);
			SpotlightController.gameObject.SetActive(true);

			// Canvas width at the limited aspect ratio, derived from the reference height. For
			// example, a height of 1080 at 16:9 gives 1080*16/9 = 1920.
			Vector2 canvasScreenSize = new Vector2(canvasSize.y * limitedSize.x / limitedSize.y, canvasSize.y);

			// Every size parameter starts at 2*scaler, so the first tween shrinks each hole from
			// there down to the spotlight's own radius or size.
			Vector4[] spotlightParams = TutorialUtils.CalculateSpotlightShaderParams(spotlights, scaler);
			SpotlightController.SetParams(spotlightParams);

			// prevent clicks
			SetClickBlocker(canvasSize, 0f, spotlights, canvasScreenSize);

			yield return null;

			// The value -1 marks textRadius as absent, and SetTextPosition then uses the first
			// spotlight's size instead.
			float textRadius = options.Has("textRadius") ? options.Get<float>("textRadius") : -1f;
			SetTextPosition(spotlights, textRadius, canvasScreenSize, canvasSize, tabScale);
			// Manual position, width and alignment are applied after SetTextPosition, so they
			// override the values it computed.
			if (options.Has("textPosition")) {
				TextGroupComponent.anchoredPosition = options.Get<Vector2>("textPosition");
			}
			if (options.Has("textWidth")) {
				TextComponent.rectTransform.sizeDelta = new Vector2(options.Get<float>("textWidth"), TextGroupComponent.sizeDelta.y);
			}
			if (options.Has("textAlign")) {
				TextComponent.alignment = options.Get<TextAlignmentOptions>("textAlign");
			}

			// save game state
			GAMESTATES previousState = Global<GameStateHandler>.Instance.State;
			// The previous state is always read, but it is written back later only if it was
			// changed to PAUSED here.
			if (!ignoreState) {
				Global<GameStateHandler>.Instance.State = GAMESTATES.PAUSED;
			}
			
			// Shrinks every spotlight from its start size to its own size over 0.5 s, speeding up
			// under InCubic.
			TweenerCore<float, float, FloatOptions> tweener = RunRadiusTweener(spotlightParams, spotlights, scaler, 0.5f);
			tweener.SetEase(Ease.InCubic);

			yield return tweener.WaitForCompletion();

			// The text is set while transparent, and its mesh is rebuilt over the next frames, so
			// its layout exists before it becomes visible and TextAppear runs.
			TextComponent.alpha = 0;
			TextComponent.text = text;

			yield return null;
			TextComponent.ForceMeshUpdate();
			TextComponent.GraphicUpdateComplete();
			
			yield return null;

			TextComponent.alpha = 1;
			yield return StartCoroutine(TextAppear.Invoke());

			// Starts from the current spotlight sizes and pulses to 1.05 times them and back. The
			// Yoyo loop has -1 repeats, so it runs until it is killed.
			tweener = RunRadiusTweener(spotlightParams, spotlights, 1.05f * scaler, 2).SetLoops(-1, LoopType.Yoyo);
			tweener.SetEase(Ease.InOutSine);

			// focus on spotlight
			{
				Status = TutorialStatus.Waiting;

				// Invalid means no event was asked for, so any input from IControl ends the wait.
				if (expectedEvent == GameEventBus.EventNames.Invalid) {
					// no event or input given, so wait for any key
					yield return StartCoroutine(IControl.WaitForInput());

				} else if (expectedEvent == GameEventBus.EventNames.KeyboardPressed) {
					// wait for any keyboard key
					// because keyboard processing happens in Update loop
					// and this routine is in LateUpdate loop, we have to wait for one null, so the update of the keys is called
					yield return null;
					yield return new WaitUntil(() => IControl.GetAnyActionDown());

				} else {

					// Until now the blockers were sized with scale 0, meeting at the spotlight
					// centre and blocking every click. Here they open to the full radius over a
					// single spotlight, or leave no gap when there are several.
					SetClickBlocker(canvasSize, 1f, spotlights, canvasScreenSize);

					if (expectedEvent == GameEventBus.EventNames.MouseDown) {
						// wait for any mouse button press
						yield return StartCoroutine(IControl.WaitForInput());
					} else {
						// wait for specific event
						lastEvent = GameEventBus.EventNames.Invalid;
						// OnEvent only records the latest event, and the handler is removed once
						// the expected event arrives.
						GameEventBus.OnEvent += OnEvent;

						yield return new WaitUntil(() => lastEvent == expectedEvent);

						GameEventBus.OnEvent -= OnEvent;
					}

				}

			}

			// restore game state
			if (!ignoreState) {
				Global<GameStateHandler>.Instance.State = previousState;
			}
			Status = TutorialStatus.Disappear;
			// TutorialClosed is sent when the wait ends, before the text and spotlight animate
			// out.
			GameEventBus.DispatchEvent(GameEventBus.EventNames.TutorialClosed);

			// The endless pulse must stop here, or it would keep writing the shared parameters
			// while the closing tween runs.
			tweener.Kill();
			yield return StartCoroutine(TextDisappear.Invoke());

			// With null spotlights every size lerps to a flat 2, widening the holes from their
			// current size. Circles keep w at -1, because only a non-negative w is tweened.
			tweener = RunRadiusTweener(spotlightParams, null, 2f * scaler, 0.5f);
			yield return tweener.WaitForCompletion();

			// The overlay and panel are hidden only after the closing tween finishes, and Status
			// returns to None last.
			SpotlightController.gameObject.SetActive(false);
			Panel.gameObject.SetActive(false);
			
			Status = TutorialStatus.None;
		}

		private void OnEvent(GameEventBus.EventNames ev, Params par) {
			lastEvent = ev;
		}

		/// <summary>
		/// Sizes four blocker rects around the first spotlight, leaving a square gap
		/// 2*radius*canvas height wide. Width and height are the distances from the left and top
		/// edges to the centre. For example, position x 0 on a 1920-wide screen with a centred
		/// anchor gives width 960.
		/// </summary>
		private void SetClickBlocker(Vector2 canvasSize, float scale, Spotlight[] spotlights, Vector2 screenSize) {
			Vector2 anchor = spotlights[0].anchor;
			// With more than one spotlight the radius is 0, so the blockers leave no gap.
			float radius = spotlights.Length == 1 ? spotlights[0].radius * scale : 0f;
			var position = spotlights[0].Position;

			// Moves the centre by the anchor. An anchor of (0.5, 0.5) gives no shift, while an
			// anchor x of 0 shifts the centre right by one radius times the canvas height.
			Vector2 offsetInWorldPos = new Vector2(0.5f - anchor.x, anchor.y - 0.5f) * canvasSize.y * radius * 2f;
			
			float width = (0.5f + position.x) * screenSize.x + offsetInWorldPos.x;
			float height = (1 - (0.5f + position.y)) * screenSize.y + offsetInWorldPos.y;

			TopBlocker.sizeDelta = new Vector2(0, height - radius * canvasSize.y);
			BottomBlocker.sizeDelta = new Vector2(0, screenSize.y - height - radius * canvasSize.y);
			LeftBlocker.sizeDelta = new Vector2(width - radius * canvasSize.y, 0);
			RightBlocker.sizeDelta = new Vector2(screenSize.x - width - radius * canvasSize.y, 0);
		}

		/// <summary>
		/// Picks a corner pivot from the spotlight's screen quadrant, so the text group sits
		/// diagonally toward the screen centre, pushed out by the area size times cos 45°. For
		/// example, a spotlight at top right gets pivot (1,1) and the text is placed below and left
		/// of it.
		/// </summary>
		private void SetTextPosition(Spotlight[] spotlights, float pointedAreaRadius, Vector2 canvasScreenSize, Vector2 canvasSize, float tabScale) {
			Camera camera = Panel.GetComponentInParent<Canvas>().worldCamera;
			var limitedSize = AspectRatioLimiter.LimitSize(DefaultAspectRatios.ASPECT_RATIO_16_9);

			Spotlight spotlight = spotlights[0];

			Vector2 anchor = spotlight.anchor;
			Vector2 size = spotlight.Size;
			Vector2 position = spotlight.Position;
						
			// Area size in canvas units: radius or size times 2 times canvas height, or the
			// textRadius override when it is not -1.
			Vector2 pointedAreaSize = (pointedAreaRadius != -1 ? Vector2.one * pointedAreaRadius : size) * 2 * canvasSize.y;
			Vector2 pointedAreaPosition = new Vector2((0.5f - anchor.x) * size.x * 2, (anchor.y - 0.5f) * size.y * 2) * canvasSize.y;
			// Converts the spotlight position back to screen pixels around the screen centre,
			// scaled by the limited size.
			Vector2 screenPosition = new Vector2(Screen.width, Screen.height) * 0.5f + new Vector2(position.x * limitedSize.x, position.y * limitedSize.y);

			RectTransform textRect = TextComponent.rectTransform;

			// A spotlight exactly at the centre has no quadrant, so its anchor offset picks the
			// side instead.
			bool textDefaultAlignment = position.x == 0 && position.y == 0;
			RectTransformUtility.ScreenPointToLocalPointInRectangle(Panel, screenPosition, camera, out Vector2 uiPosition);

			CalculateScaleAndAnchorByPosition(textDefaultAlignment ? new Vector2(pointedAreaPosition.x, -pointedAreaPosition.y) : position, out Vector2 textPivot, out Vector2 textScale);

			RectTransform tab = TabComponent.rectTransform;

			// The quadrant scale flips the tab to face the spotlight. A tabScale of 0 collapses
			// the tab and makes tabSize zero.
			tab.localScale = (Vector3) textScale * tabScale;

			Vector2 tabSize = new Vector2(tab.sizeDelta.x, tab.sizeDelta.y) * textScale * tabScale;

			// The text aligns left when the pivot is on the left side and right otherwise.
			TextComponent.alignment = textPivot.x == 0 ? TextAlignmentOptions.Left : TextAlignmentOptions.Right;

			SetTextRectParams(textRect, tabSize, textPivot);

			TextGroupComponent.pivot = textPivot;
			TextGroupComponent.anchoredPosition = pointedAreaSize * Mathf.Cos(Mathf.PI / 4) * (Vector2.one * 0.5f - textPivot) + uiPosition + new Vector2(pointedAreaPosition.x, -pointedAreaPosition.y);
			TextGroupComponent.sizeDelta = tab.sizeDelta * tabScale;
			
			// Space taken by the tab, a 10-unit gap and the group's offset on its side; the text
			// gets the rest of half the canvas width, up to MAX_TEXTBOX_SIZE. For example, half
			// width 960, tab 100 and offset 200 give min(800, 650) = 650.
			float textBoxWidth = Mathf.Abs(tabSize.x) + 10f + (textPivot.x == 1 ? -TextGroupComponent.anchoredPosition.x : TextGroupComponent.anchoredPosition.x);
			float changableWidth = Mathf.Min(MAX_TEXTBOX_SIZE, canvasScreenSize.x * 0.5f - textBoxWidth);

			textRect.sizeDelta = new Vector2(changableWidth, textRect.sizeDelta.y);
		}

		/// <summary>
		/// Places the text just past the group's corner opposite its pivot, beside the tab. With no
		/// tab (zero width), the text is centred instead.
		/// </summary>
		private void SetTextRectParams(RectTransform textRect, Vector2 tabSize, Vector2 anchorMinMax) {
			textRect.anchorMax = Vector2.one - anchorMinMax;
			textRect.anchorMin = Vector2.one - anchorMinMax;
			textRect.pivot = anchorMinMax;
			textRect.anchoredPosition = Vector3.zero;
			if (tabSize.x == 0) {
				textRect.anchorMax = new Vector2(0.5f, 0.5f);
				textRect.anchorMin = new Vector2(0.5f, 0.5f);
				textRect.pivot = new Vector2(0.5f, 0.5f);
			}
		}
		/// <summary>
		/// Maps the position's quadrant to a pivot and a tab flip: x &gt; 0 picks the right side
		/// and y &gt; 0 the top, while zero counts as left or bottom.
		/// </summary>
		private void CalculateScaleAndAnchorByPosition(Vector2 position, out Vector2 anchorMinMax, out Vector2 scale) {
			if (position.x > 0 && position.y > 0) {
				anchorMinMax = Vector2.one;
				scale = new Vector2(1, -1);
			} else if (position.x > 0 && position.y <= 0) {
				anchorMinMax = new Vector2(1, 0);
				scale = Vector3.one;
			} else if (position.x <= 0 && position.y <= 0) {
				anchorMinMax = new Vector2(0, 0);
				scale = new Vector2(-1, 1);
			} else {
				anchorMinMax = new Vector2(0, 1);
				scale = new Vector2(-1, -1);
			}
		}

		/// <summary>
		/// Tweens a value from 0 to 1 and, on each update, lerps every spotlight's size components
		/// from their values at this call toward the target. The target is radius or size times
		/// endValue when spotlights are given, and endValue itself otherwise. The spotlights array
		/// is indexed alongside spotlightParams, so both need the same length.
		/// </summary>
		private TweenerCore<float, float, FloatOptions> RunRadiusTweener(Vector4[] spotlightParams, Spotlight[] spotlights, float endValue, float duration) {
			// The start values are saved here, because every update lerps from the same origin
			// while spotlightParams is overwritten.
			Vector4[] initialParams = spotlightParams.Clone() as Vector4[];
			
			float value = 0;
			return DOTween.To(() => value, (v) => {
				for (int i = 0; i < spotlightParams.Length; i++) {
					if (spotlights != null) {
						if (spotlights[i].shape == SpotlightShape.Circle) {
							// circle
							spotlightParams[i].z = Mathf.Lerp(initialParams[i].z, spotlights[i].radius * endValue, v);
						} else {
							// rectangle
							spotlightParams[i].z = Mathf.Lerp(initialParams[i].z, spotlights[i].size.x * endValue, v);
							spotlightParams[i].w = Mathf.Lerp(initialParams[i].w, spotlights[i].size.y * endValue, v);
						}
					} else {
						spotlightParams[i].z = Mathf.Lerp(initialParams[i].z, endValue, v);

						if (spotlightParams[i].w >= 0) {
							spotlightParams[i].w = Mathf.Lerp(initialParams[i].w, endValue, v);
						}
					}
				}

				// Stores the progress so DOTween's getter reports the current value.
				value = v;
				SpotlightController.SetParams(spotlightParams);

			}, 1, duration);
		}
	}
}
