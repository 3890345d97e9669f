/*
 * Two-press activation: the first press selects a button and pressing it again while selected
 * invokes onClick. It is offered as EventSystem and Button extensions and as a component method
 * callable from UnityEvents.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class SelectOrClickButtonExtension
{
	public static void SelectOrClickGameObject(this EventSystem eventSystem, GameObject button)
	{
		// The object must carry a Button when it is already selected.
		if (eventSystem.currentSelectedGameObject == button)
		{
			button.GetComponent<Button>().onClick.Invoke();
		}
		else
		{
			eventSystem.SetSelectedGameObject(button);
		}
	}

	public static void SelectOrClick(this Button button)
	{
		// With no current event system it logs and does nothing.
		if (EventSystem.current == null)
		{
			Debug.LogError("Could not select or click: no suck event system");
			return;
		}

		if (EventSystem.current.currentSelectedGameObject == button.gameObject)
		{
			button.onClick.Invoke();
		}
		else
		{
			button.Select();
		}
	}
}

[RequireComponent(typeof(Button))]
public class SelectOrClickButton : MonoBehaviour
{
	private Button button;

	private void Awake()
	{
		button = GetComponent<Button>();
	}

	public void SelectOrClick()
	{
		button.SelectOrClick();
	}
}
