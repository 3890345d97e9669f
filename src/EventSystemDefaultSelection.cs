/*
 * Drives default UI selection for the EventSystem on this object. It selects target at start and
 * reselects it each frame when nothing usable is selected. When Cancel is pressed it selects or
 * clicks SelectOnCancel.
 */
using InControl;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(EventSystem))]
public class EventSystemDefaultSelection : MonoBehaviour
{
	public GameObject target;
	public GameObject SelectOnCancel;
    public bool DisableSelectionWithMouse;

	EventSystem eventSystem;
	
	
    void Start()
    {
	    eventSystem = GetComponent<EventSystem>();
	    Evaluate();
    }
    
	public void Evaluate() {
		if (target != null) {
			EventSystemSelectionUtils.Evaluate(eventSystem, target);
		}
	}

	void Update()
	{
        // In mouse mode this can clear the selection, unless an InputField holds it, so text entry
        // keeps focus.
        if (DisableSelectionWithMouse && IControl.Mode == IControl.Modes.Mouse && eventSystem.currentSelectedGameObject != null)
            if (eventSystem.currentSelectedGameObject.GetComponent<InputField>() == null)
                eventSystem.SetSelectedGameObject(null);

		if (target != null)
			EventSystemSelectionUtils.HandleUnselected(target);

		if (SelectOnCancel != null && IControl.Actions.Cancel.WasPressed)
		{
			eventSystem.SelectOrClickGameObject(SelectOnCancel);
		}
	}
}
