/*
 * In controller mode, hands EventSystemSelectionUtils.HandleUnselected the first interactable
 * Button among this object's children. That choice is kept until the chosen object becomes
 * inactive, and the selection is cleared when this component is disabled.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Game.UI.Utils
{
	public class PickSelectableChildren : MonoBehaviour
	{
		private GameObject candidate;

		private void OnDisable()
		{
			if (IControl.Mode != IControl.Modes.Controller || EventSystem.current == null)
				return;
			if (EventSystem.current.currentSelectedGameObject != null)
				EventSystem.current.SetSelectedGameObject(null);
		}

		private void Update()
		{
			if (IControl.Mode != IControl.Modes.Controller)
				return;
			PickCandidateIfNeeded();
			if (candidate == null)
				return;
			EventSystemSelectionUtils.HandleUnselected(candidate);
		}

		private void PickCandidateIfNeeded()
		{
			// A kept candidate is replaced only when inactive; if it later turns non-interactable
			// it stays the candidate.
			if (candidate != null && candidate.activeInHierarchy)
				return;
			candidate = null;
			// Includes a Button on this object itself and skips inactive children.
			Button[] buttons = GetComponentsInChildren<Button>();
			foreach (var btn in buttons)
			{
				if (btn.interactable)
				{
					candidate = btn.gameObject;
					break;
				}
			}
		}
	}
}
