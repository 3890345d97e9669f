/*
 * Fades a CanvasGroup in or out over half a second, firing serialized events before and after each
 * fade through TimedActionSequence. Input is turned on only after the fade-in and its after-show
 * events have finished, and is turned off as soon as hiding starts.
 */
using DG.Tweening;
using MimeDex.Extensions;
using UnityEngine;
using UnityEngine.Events;

namespace Game.UI {
	[RequireComponent(typeof(CanvasGroup))]
	public class JoypadControls : MonoBehaviour {
		[SerializeField]
		protected UnityEvent OnBeforeShow;
		[SerializeField]
		protected UnityEvent OnAfterShow;
		[SerializeField]
		protected UnityEvent OnBeforeHide;
		[SerializeField]
		protected UnityEvent OnAfterHide;

		CanvasGroup canvasGroup;

		void Start() {
			canvasGroup = GetComponent<CanvasGroup>();
		}

		public void Show() {
			TimedActionSequence.Start(this,
				OnBeforeShow,
				canvasGroup.DOFade(1, 0.5f).WaitForCompletion(),
				OnAfterShow,
				() => canvasGroup.interactable = true);
		}

		public void Hide() {
			// Disabled before the sequence starts, so the controls take no input during the whole
			// fade-out.
			canvasGroup.interactable = false;
			TimedActionSequence.Start(this,
				OnBeforeHide,
				canvasGroup.DOFade(0, 0.5f).WaitForCompletion(),
				OnAfterHide);
		}
	}
}
