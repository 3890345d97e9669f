using UnityEngine;

namespace Game.UI {
	/// <summary>
	/// Links postions between 2 rect transforms. This script should be attached to the target rect transform.
	/// </summary>
	[RequireComponent(typeof(RectTransform))]
	public class RectTransformLinker : MonoBehaviour {
		[SerializeField]
		protected RectTransform Target;

		RectTransform rectTransform;

		void Start() {
			rectTransform = GetComponent<RectTransform>();
			UpdatePosition();
		}

		private void UpdatePosition() {
			// The bounds are taken in the parent's space and reapplied every frame, so this object
			// follows the target as it moves.
			Bounds bounds = RectTransformUtility.CalculateRelativeRectTransformBounds(this.transform.parent, Target);

			rectTransform.anchoredPosition = bounds.center;
		}

		void Update() {
			UpdatePosition();
		}
	}
}
