/*
 * Leaves the object active after Awake only when a set flag matches the current IControl mode;
 * with both flags false it is always deactivated.
 */
using UnityEngine;

[System.Obsolete()]
public class ConditionalControls : MonoBehaviour
{
	public bool DisableOnMouseDisabled;
	public bool DisableOnKeyboardDisabled;

	private void Awake()
	{
		var shouldBeEnabled = ((DisableOnMouseDisabled && IControl.Mode == IControl.Modes.Mouse)
							  || (DisableOnKeyboardDisabled && IControl.Mode == IControl.Modes.Keyboard));
		gameObject.SetActive(shouldBeEnabled);
	}
}
