/*
 * Makes this Button non-interactable while GameStateHandler reports idling, and refreshes that on
 * every state change event.
 */
using MimeDex.EventSystem;
using UnityEngine;
using UnityEngine.UI;

public class DisabledButtonWhenIdle : MonoBehaviour
{
    Button button;

    // Start is called before the first frame update
    void Start()
    {
        button = GetComponent<Button>();
        GameStateHandler.StateChanged += StateChanged;
    }

    /// <summary>
    /// Unsubscribing stops the static event from calling into a destroyed component.
    /// </summary>
    private void OnDestroy() {
        GameStateHandler.StateChanged -= StateChanged;
    }

    void StateChanged(GAMESTATES value, GAMESTATES oldValue) {
        button.interactable = !GameStateHandler.IsIdling;
    }
}
