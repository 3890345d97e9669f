/*
 * Polls the TMP_Dropdown every frame and fires onOpen or onClose on each change of its expanded
 * state. Nothing fires while the state stays the same.
 */
using UnityEngine;
using UnityEngine.Events;
using TMPro;

namespace Game.UI.Utils
{
	[RequireComponent(typeof(TMP_Dropdown))]
	public class DropdownEvents : MonoBehaviour
	{

		[SerializeField]
		protected UnityEvent onOpen;

		[SerializeField]
		protected UnityEvent onClose;

		private TMP_Dropdown dropdown;
		/// <summary>
		/// Starts false, so a dropdown already expanded at its first Update fires onOpen.
		/// </summary>
		private bool isOpen = false;

		private void Start()
		{
			dropdown = GetComponent<TMP_Dropdown>();
		}

		private void Update()
		{
			if (isOpen == dropdown.IsExpanded)
				return;
			isOpen = dropdown.IsExpanded;
			if (dropdown.IsExpanded)
				onOpen.Invoke();
			else
				onClose.Invoke();
		}
	}
}
