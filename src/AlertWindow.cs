/*
 * Fills the four labels of a yes/no dialog with translated strings. Closing reports the chosen
 * answer to an optional callback, then deactivates the window.
 */
using MimeDex.EventSystem;
using TMPro;
using UnityEngine;

public class AlertWindow : MonoBehaviour, ITranslatable
{
	private System.Action<bool> onClose;

    public TextMeshProUGUI Title;
    public TextMeshProUGUI Message;
    public TextMeshProUGUI Yes;
    public TextMeshProUGUI No;

    public void Setup(string title, 
                        string message, 
                        string yes, 
                        string no,
                        System.Action<bool> onClose = null)
    {
        Title.text = this.Translation(title);
        Message.text = this.Translation(message);
        Yes.text = this.Translation(yes);
        No.text = this.Translation(no);
        // Each Setup replaces the stored callback, so only the listener from the latest Setup
        // hears Close.
        this.onClose = onClose;
    }

    public void Close(bool success)
	{
		if (onClose != null)
			onClose(success);
		gameObject.SetActive(false);
	}
}
