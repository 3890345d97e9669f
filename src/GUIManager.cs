/*
 * Exposes a loading spinner toggle and one shared AlertWindow. SetAlert activates that window,
 * then passes it the title, message, button labels and close callback, replacing any previous
 * ones.
 */
using MimeDex.Extensions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GUIManager : Global<GUIManager>
{
    public GameObject Spinner;

    [Header("Alert")]
    public AlertWindow Alert;

    public void SetSpinner(bool enabled) {
        this.Spinner.SetActive(enabled);
    }

    public void SetAlert(
						string title, 
                        string message, 
                        string yes, 
                        string no, 
                        System.Action<bool> onClose = null) {
        Alert.gameObject.SetActive(true);
        Alert.Setup(title, message, yes, no, onClose);
    }
}
