using MimeDex.EventSystem;
using Game.Utilities.Localization;
using I2.Loc;
using TMPro;
using UnityEngine;

namespace Game.UI {
	[System.Serializable]
	public struct Spotlight {
		/// <summary>
		/// Spotlight shape, circle or rectangle
		/// </summary>
		public SpotlightShape shape;
		/// <summary>
		/// Spotlight shape, for a circle
		/// </summary>
		[ShowConditional("shape", (int) SpotlightShape.Circle)]
		public float radius;
		/// <summary>
		/// Spotlight shape, for a rectangle
		/// </summary>
		[ShowConditional("shape", (int) SpotlightShape.Rectangle)]
		public Vector2 size;

		/// <summary>
		/// Spotlight position
		/// </summary>
		public Vector2 position;
		/// <summary>
		/// CenterPoint of the spotlight
		/// </summary>
		public Vector2 anchor;
		/// <summary>
		/// Attach spotlight position to an object in the scene
		/// </summary>
		[Tooltip("Target path (full path is better)")]
		public string gameObjectName;

		Vector2? targetPosition;
		/// <summary>
		/// A circle reports its radius on both axes, so callers can use Size for either shape.
		/// </summary>
		public Vector2 Size => shape == SpotlightShape.Circle ? Vector2.one * radius : size;
		/// <summary>
		/// A named target overrides the serialized position, and its position is looked up once and
		/// cached.
		/// </summary>
		public Vector2 Position {
			get {
				if (!gameObjectName.IsNullOrEmpty()) {
					if (!targetPosition.HasValue) {
						GameObject target = GameObject.Find(gameObjectName);
						// If the object is not found, an error is logged, nothing is cached and
						// the serialized position is used.
						if (target == null) {
							Debug.LogErrorFormat("No such game object \"{0}\"", gameObjectName);
							return position;
						} else {
							targetPosition = TutorialUtils.WorldToSpotlightPosition(target);
						}
					}
					return targetPosition.Value;
				} else {
					return position;
				}
			}
		}

		public override string ToString() {
			return shape == SpotlightShape.Circle ?
				$"Spotlight(radius: {radius}, position: {position}, anchor: {anchor})" :
				$"Spotlight(size: {size}, position: {position}, anchor: {anchor})";
		}
	}

	[System.Serializable]
	public class TutorialStep {
		/// <summary>
		/// Condition string for this step
		/// </summary>
		[EventCondition]
		[SerializeField]
		protected string Condition = "1";

		[SerializeField]
		protected TutorialTypes type;

		/// <summary>
		/// Translation key
		/// </summary>
		[TermsEditor("Tutorial")]
		[SerializeField]
		protected LocalizedString translation;

		/// <summary>
		/// Spotlights
		/// </summary>
		[SerializeField]
		protected Spotlight[] spotlights;

		/// <summary>
		/// Position text manually
		/// </summary>
		[SerializeField]
		protected bool manualTextPosition;
		/// <summary>
		/// Manual text position (only works if manualTextPosition is set)
		/// </summary>
		[ShowConditional("manualTextPosition", true)]
		[SerializeField]
		protected Vector2 textPosition;
		/// <summary>
		/// Manual text width (only works if manualTextPosition is set) <br />
		/// If values is <= 0f then it uses value from prefab
		/// </summary>
		[ShowConditional("manualTextPosition", true)]
		[SerializeField]
		protected float textWidth;

		/// <summary>
		/// Size of the arrow. Because size is depend from canvas there is no way to know real resolution(?)
		/// </summary>
		[Header("Text positioning")]
		[SerializeField]
		protected float arrowSize = 1f;

		/// <summary>
		/// Manual text alignment (only works if manualTextPosition is set)
		/// </summary>
		[ShowConditional("manualTextPosition", true)]
		[SerializeField]
		protected TextAlignmentOptions textAlign = TextAlignmentOptions.Center;

		/// <summary>
		/// This event must be fired to move to next tutorial step
		/// </summary>
		[Header("Events")]
		[SerializeField]
		protected GameEventBus.EventNames nextStepEvent = GameEventBus.EventNames.Invalid;

		[SerializeField]
		protected string payload;

		public string Payload => payload;
		public TutorialTypes Type => type;
		/// <summary>
		/// The condition is parsed again on every read, so the result reflects the event state at
		/// the moment Run is called.
		/// </summary>
		public bool IsActive => MimeDex.EventSystem.ConditionParser.Parse(Condition).Evaluate() > 0;
		public LocalizedString Translation => translation;
		public string TranslationKey => translation.mTerm;
		public float ArrowSize => arrowSize;

		public bool ManualTextPosition => manualTextPosition;

		public Vector2 TextPosition => textPosition;

		public GameEventBus.EventNames NextStepEvent => nextStepEvent;

		/// <summary>
		/// Execute this tutorial step
		/// </summary>
		public System.Collections.IEnumerator Run() {
			
			// Inactive steps still return an empty enumerator, so the tutorial runner can start it
			// like any other step.
			if (!IsActive) { 
				// Do nothing
				return Noop();
			}

			switch (Type){

				case TutorialTypes.Box:
					return Singleton<Game.UI.Dialog.DialogPopup>.Instance.ShowRoutine(Translation, null);						
	
				case TutorialTypes.BlackText:
					// Black text shows no arrow tab (scale 0) and never pauses the game.
					var blackTextOptions = Params.Put(
						"tabScale", 0f,
						"ignoreState", true
					);
					ApplyManualTextPosition(blackTextOptions);

					return Singleton<TutorialManager>.Instance.ShowOnScreen(Translation, spotlights, nextStepEvent, blackTextOptions);
					
				case TutorialTypes.Dialogue:
					
					// Dialogues take only the manual offset; width and alignment are ignored for
					// this type.
					var dialogueParams = Params.Put();
					if (this.manualTextPosition) {
						dialogueParams["offset"] = textPosition;
					}

					return Singleton<MessageFacade>.Instance.SetDialogue(null, Translation, dialogueParams);
					
				// Every other type shows the arrow tab at the configured scale and also leaves the
				// game state untouched.
				default:
					var options = Params.Put(
						"tabScale", ArrowSize,
						"ignoreState", true
					);
					ApplyManualTextPosition(options);

					return Singleton<TutorialManager>.Instance.ShowOnScreen(Translation, spotlights, nextStepEvent, options);
			}
		}

		System.Collections.IEnumerator Noop() {
			yield break;
		}

		private void ApplyManualTextPosition(Params options) {

			// Manual settings are added only when enabled; a width of zero or less keeps the
			// prefab's width.
			if (!manualTextPosition) return;

			options["textPosition"] = textPosition;
			if (textWidth > 0f)
				options["textWidth"] = textWidth;
			options["textAlign"] = textAlign;
		}
	}
}
