/*
 * Keeps this object's Button selected when the selection is handled as lost. In controller mode it
 * also clears the EventSystem selection when disabled, so a hidden object stays unselected.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Game.UI.Utils
{
	public class FirstSelected : MonoBehaviour
	{
		[Tooltip("Used to handle delays caused by animation or other activation delays")]
		[SerializeField]
		protected float selectionDelay = 0.05f;

		private Button button;

		private void Awake()
		{
			button = GetComponent<Button>();
		}

		private void OnDisable()
		{
			if (IControl.Mode != IControl.Modes.Controller || EventSystem.current == null)
				return;
			if (EventSystem.current.currentSelectedGameObject != null)
				EventSystem.current.SetSelectedGameObject(null);
		}

		private void Update()
		{
			// NoSound is static and checked in UISound.Play. Raising it around Select silences
			// select sounds fired during that call, such as the OnSelect handlers of the sound
			// components.
			if (EventSystemSelectionUtils.HandleUnselected(this.gameObject) && button != null)
			{
				UISound.NoSound = true;
				button.Select();
				UISound.NoSound = false;
			}
		}
	}
}
