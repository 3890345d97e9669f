/*
 * Lets a player action fire a Button's onClick, so the button also answers to a key or pad press.
 * Each frame, Update checks the shared Paused flag and CanReceiveEvents before polling the action.
 * Separately, input-mode changes switch the Button component itself on or off.
 */
using UnityEngine;
using UnityEngine.UI;
using MimeDex.EventSystem;

namespace Game.UI
{
  [RequireComponent(typeof(Button))]
  public class ButtonWithActionBinding : MonoBehaviour
  {
    /// <summary>
    /// Static, so one assignment pauses the bound action on every instance at once.
    /// </summary>
    public static bool Paused = false;

    [SerializeField]
    protected GamePlayerActions binding;
    [SerializeField] 
    protected bool turnOffButton = true;

    private Button button;

    void OnEnable()
    {
      button = GetComponent<Button>();
      IControl.OnInputChanged += UpdateButtonState;

      UpdateButtonState();
    }

    private void OnDisable()
    {
      IControl.OnInputChanged -= UpdateButtonState;
    }

    // Change currentControlScheme, might be K+M or Joystick
    void UpdateButtonState()
    {
      if (!turnOffButton)
      {
        return;
      }

      button.enabled = IControl.Mode == IControl.Modes.KeyboardMouse;
    }

    private bool CanReceiveEvents
    {
      get
      {
        // All three conditions must hold; a hidden target graphic, or one that is not a raycast
        // target, blocks the bound action too.
        return button.IsInteractable() && button.targetGraphic.isActiveAndEnabled && button.targetGraphic.raycastTarget;
      }
    }

    void Update()
    {
      if (Paused)
      {
        return;
      }

      if (!CanReceiveEvents)
      {
        return;
      }

      if (IControl.Actions.GetAction(binding).WasPressed)
      {
        button.onClick.Invoke();
      }
    }
  }
}
