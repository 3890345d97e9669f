/*
 * Select and confirm sounds for any Selectable, both suppressed while Muted is true. Pointer enter
 * and non-mouse selection play the select clip. A left click on an interactable control or a
 * submit plays the confirm clip.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Game.UI.Utils
{
	[RequireComponent(typeof(Selectable))]
	public class UISelectableSound : UISound, IPointerEnterHandler, ISelectHandler, ISubmitHandler, IPointerClickHandler
	{
		[Header("Select")]
		[Range(0, 1)]
		[SerializeField]
		protected float SelectClipVolume = 0.6f;
		[Range(0, 2)]
		[SerializeField]
		protected float SelectClipPitch = 1.0f;
		[SerializeField]
		protected AudioClip SelectClip;

		[Header("Confirm")]
		[Range(0, 1)]
		[SerializeField]
		protected float ConfirmClipVolume = 1f;
		[SerializeField]
		protected AudioClip ConfirmClip;

		private Selectable button;

		/// <summary>
		/// Set by MainMenuEntriesController while its menu is animating.
		/// </summary>
		public bool Muted { get; set; }

		protected virtual void Awake()
		{
			button = GetComponent<Selectable>();
		}

		public void OnPointerEnter(PointerEventData eventData)
		{
			if (button.IsInteractable() && !IControl.GetMouseButton(0))
				PlaySelect();
		}

		public void OnPointerClick(PointerEventData eventData)
		{
			if (eventData.button == PointerEventData.InputButton.Left && button.IsInteractable())
				PlayConfirm();
		}

		public void OnSelect(BaseEventData eventData)
		{
			if (IControl.Mode != IControl.Modes.Mouse)
				PlaySelect();
		}

		/// <summary>
		/// Unlike OnPointerClick, this does not check IsInteractable.
		/// </summary>
		public void OnSubmit(BaseEventData eventData)
		{
			PlayConfirm();
		}

		protected virtual void PlayConfirm()
		{
			if (Muted)
				return;
			// Confirm always plays at pitch 1.0; only its volume is set in the inspector.
			Play(ConfirmClip, Params.Put("pitch", 1.0f, "volume", ConfirmClipVolume));
		}

		public virtual void PlaySelect()
		{
			if (Muted)
				return;
			Play(SelectClip, Params.Put("pitch", SelectClipPitch, "volume", SelectClipVolume));
		}
	}
}
