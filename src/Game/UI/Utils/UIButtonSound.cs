/*
 * Plays a select sound when the Button is entered or selected and a confirm sound when it is
 * clicked. The Button's onClick is wired up at Awake, so subclasses overriding Awake must call it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Game.UI.Utils
{
	[RequireComponent(typeof(Button))]
	public class UIButtonSound : UISound, IPointerEnterHandler, ISelectHandler
	{

		[SerializeField]
		protected float SelectClipVolume = 0.6f;
		[SerializeField]
		protected float SelectClipPitch = 1.0f;

		[SerializeField]
		protected AudioClip SelectClip;
		[SerializeField]
		protected AudioClip ConfirmClip;

		private Button button;

		protected virtual void Awake()
		{
			button = GetComponent<Button>();
			button.onClick.AddListener(PlayConfirm);
		}

		public void OnPointerEnter(PointerEventData eventData)
		{
			// Skipped while the left mouse button is held.
			if (button.interactable && !IControl.GetMouseButton(0))
				PlaySelect();
		}

		public void OnSelect(BaseEventData eventData)
		{
			// Outside Mouse mode, selection comes from keyboard or controller, so it gets the
			// sound here; in Mouse mode, OnPointerEnter plays it.
			if (IControl.Mode != IControl.Modes.Mouse)
				PlaySelect();
		}

		protected virtual void PlayConfirm()
		{
			Play(ConfirmClip);
		}

		public virtual void PlaySelect()
		{
			Play(SelectClip, Params.Put("pitch", SelectClipPitch, "volume", SelectClipVolume));
		}
	}
}
