/*
 * Hands its RectTransform to the joypad menu cursor while selected and withdraws it on deselect,
 * ignoring both in keyboard mode.
 */
namespace Game.UI
{
	using TMPro;
	using UnityEngine;
	using UnityEngine.Events;
	using UnityEngine.EventSystems;

	[RequireComponent(typeof(RectTransform))]
	public class JoypadMenuSelectable : MonoBehaviour, ISelectHandler, IDeselectHandler
	{
		[SerializeField]
		protected Vector2 offset;
		[SerializeField]
		protected TextMeshProUGUI referenceText;
		[SerializeField]
		protected Vector2 referenceMultiplier;

		/// <summary>
		/// Preferred size of the reference text, or zero without one.
		/// </summary>
		public Vector2 Offset => this.referenceText != null ? new Vector2(this.referenceText.preferredWidth, this.referenceText.preferredHeight) : Vector2.zero;

		[SerializeField]
		protected UnityEvent OnSelected;
		[SerializeField]
		protected UnityEvent OnDeselected;

		private RectTransform rectTransform;

		public void OnDeselect(BaseEventData eventData)
		{
			if (IControl.Mode == IControl.Modes.Keyboard) return;
			JoypadMenuCursor.Instance?.Unregister(this.rectTransform);
			this.OnDeselected.Invoke();
		}

		public void OnSelect(BaseEventData eventData)
		{
			if (IControl.Mode == IControl.Modes.Keyboard) return;
			// Cursor offset is offset plus Offset times referenceMultiplier per axis, e.g. (10,0)
			// + (120,30)*(0.5,0) = (70,0).
			JoypadMenuCursor.Instance?.Register(this.rectTransform, this.offset + this.Offset * this.referenceMultiplier);
			this.OnSelected.Invoke();
		}

		private void Awake()
		{
			this.rectTransform = GetComponent<RectTransform>();
		}
	}
}
