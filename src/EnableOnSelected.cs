/*
 * Enables a target Behaviour while this object is selected or under the pointer. It disables the
 * target on deselect, on pointer exit and each time this object is enabled.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class EnableOnSelected : MonoBehaviour, ISelectHandler, IDeselectHandler, IPointerEnterHandler, IPointerExitHandler {
	public Behaviour Subject;

	private void OnEnable() {
		Subject.enabled = false;
	}

	public void OnDeselect(BaseEventData eventData)
	{
		Subject.enabled = false;
	}

	public void OnSelect(BaseEventData eventData)
	{
		Subject.enabled = true;
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		Subject.enabled = true;
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		Subject.enabled = false;
	}
}
