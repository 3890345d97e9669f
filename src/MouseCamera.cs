/*
 * Pans the CameraFollow target toward the cursor. The clamped cursor is mapped to -8..8 across and
 * -4.5..4.5 up and down around the screen centre, scaled by Ratio and added to the position
 * captured in Start. The camera moves there at 10 units per second, and nothing happens while the
 * game is idling.
 */
using MimeDex.EventSystem;
using UnityEngine;

[RequireComponent(typeof(CameraFollow))]
public class MouseCamera: MonoBehaviour
{
    private CameraFollow cameraFollow;
    private Vector3 initialPosition;
    public float Ratio = 0.5f;

    private void Start()
    {
        cameraFollow = this.GetComponent<CameraFollow>();
        initialPosition = cameraFollow.Position;        
    }

    private void Update()
    {
        if (GameStateHandler.IsIdling) return;
        // Example: with a width of 1920, a cursor at 1440 gives (1440-960)/1920*16 = 4.
        var x = (Mathf.Clamp(IControl.cursorPosition.x, 0, Screen.width) - (Screen.width / 2)) / Screen.width * 16;
        var y = (Mathf.Clamp(IControl.cursorPosition.y, 0, Screen.height) - (Screen.height / 2)) / Screen.height * 9;

        cameraFollow.Position = Vector3.MoveTowards(cameraFollow.Position, initialPosition + new Vector3(x, y) * Ratio, Time.deltaTime * 10f);
    }
}
