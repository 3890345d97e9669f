/*
 * Tracks whether a Dropdown is open and hides it on a repeated click, any mouse press or Cancel.
 * In button mode, submit marks it open and select marks it closed.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DropdownCloseController : MonoBehaviour, IPointerClickHandler, ISubmitHandler, ISelectHandler
{
	bool isOpen = false;
	Dropdown dropdown;

	public void OnPointerClick(PointerEventData eventData)
	{
		if (IControl.Mode == IControl.Modes.Mouse)
		{
			// In mouse mode each click toggles the flag, so the second click hides the list.
			isOpen = !isOpen;
			
			//	CLOSE!!
			if (!isOpen)
			{
				dropdown.Hide();
			}
		}		
	}

	public void OnSubmit(BaseEventData eventData)
	{
		if (IControl.Mode == IControl.Modes.Buttons)
			isOpen = true;
	}

    public void OnSelect(BaseEventData eventData)
    {
		if (IControl.Mode == IControl.Modes.Buttons)
				isOpen = false;
    }

    void Start ()
	{
		dropdown = GetComponent<Dropdown>();	
	}

	void Update()
	{
		if (!isOpen) return;

		if (IControl.GetMouseButtonDown(0))
		{
			dropdown.Hide();
			isOpen = false;
		}

		if (IControl.Actions.Cancel.WasPressed)
		{
			dropdown.Hide();
			isOpen = false;
		}
	}
}
