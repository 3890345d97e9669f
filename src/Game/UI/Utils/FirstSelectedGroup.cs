/*
 * Restores controller focus within a group: it remembers what was selected when the group was
 * disabled. Later it reselects that object if it is still selectable, or otherwise the first
 * active entry of firstSelectables.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Game.UI.Utils
{
	public class FirstSelectedGroup : MonoBehaviour
	{
		[SerializeField]
		protected Selectable[] firstSelectables;

		private Selectable lastSelected;

		private void OnDisable()
		{
			if (IControl.Mode != IControl.Modes.Controller || EventSystem.current == null)
				return;
			if (EventSystem.current.currentSelectedGameObject != null)
			{
				// lastSelected becomes null when the selected object has no Selectable, so the
				// fallback list is used.
				lastSelected = EventSystem.current.currentSelectedGameObject.GetComponent<Selectable>();
				EventSystem.current.SetSelectedGameObject(null);
			}
		}

		private void Update()
		{
			// FirstOrDefault returns null when no listed entry is active or the array is empty,
			// and Update then does nothing.
			Selectable sel = EventSystemSelectionUtils.IsSelectable(lastSelected) ? lastSelected : firstSelectables.FirstOrDefault(e => e.gameObject.activeInHierarchy);
			if (sel == null)
				return;
			if (EventSystemSelectionUtils.HandleUnselected(sel.gameObject))
			{
				// Suppresses the select sound for this automatic selection.
				UISound.NoSound = true;
				sel.Select();
				UISound.NoSound = false;
			}
		}
	}
}
