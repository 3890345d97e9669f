/*
 * Helpers that select a default UI object for non-mouse input and count only existing,
 * active-in-hierarchy objects as selectable. HandleUnselected and both Evaluate overloads return
 * false without acting in mouse mode.
 */
using InControl;
using UnityEngine;
using UnityEngine.EventSystems;

public static class EventSystemSelectionUtils
{
	public static bool IsSelectable(this Component component) {
		if (component != null && component.gameObject.activeInHierarchy)
			return true;
		return false;
	}

	public static bool IsSelectable(this GameObject gameObject) {
		if (gameObject != null && gameObject.activeInHierarchy)
			return true;
		return false;
	}

	public static bool HandleUnselected(GameObject defaultSelection) {
		if (IControl.Mode == IControl.Modes.Mouse)
			return false;

		if (EventSystem.current == null)
			return false;

		// A selection that is null, destroyed or inactive falls through to reselecting the
		// default.
		if (EventSystem.current.currentSelectedGameObject.IsSelectable())
			return false;

		return Evaluate(defaultSelection);
	}

	public static bool Evaluate(GameObject target) {
		return Evaluate(EventSystem.current, target);
	}

	public static bool Evaluate(EventSystem eventSystem, GameObject target) {
		if (IControl.Mode == IControl.Modes.Mouse)
			return false;

		// UI sound is muted around the change so this programmatic selection plays nothing.
		// Clearing first makes the target receive a new select even when it was already selected.
		Game.UI.Utils.UISound.NoSound = true;
		eventSystem.SetSelectedGameObject(null);
		eventSystem.SetSelectedGameObject(target);
		Game.UI.Utils.UISound.NoSound = false;

		return true;
	}
}
