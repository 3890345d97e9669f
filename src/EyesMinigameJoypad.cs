/*
 * Drives a joypad cursor over the shared EyesService grid. When the service enters Preparing, it
 * spawns one selection tile per cell. While Playing, it moves the service's JoypadPointer one cell
 * per press or repeat, and Submit toggles the eye under the pointer. Every frame the visible
 * cursor eases toward the pointer. The cursor object is shown only in joypad mode during Playing,
 * and this is rechecked on every status change and every input-mode change.
 */
using Game.Songs.Forest.Minigame;
using Game.Utilities.StateX;
using UniRx;
using UnityEngine;

public class EyesMinigameJoypad : MonoBehaviour
{
    [SerializeField] protected GameObject cursor;
    private readonly EyesService service = StateManager.Put<EyesService>();
    [Header("Cursor Setup")]
    [SerializeField] protected float gridSize = 1.28f;
    [SerializeField] protected float cursorSpeed = 3.0f;
    [Header("Prefabs")]
    [SerializeField] protected GameObject selectionPrefab;
    [SerializeField] protected Transform selectionParent;

    /// <summary>
    /// Keeps the tiles from being spawned a second time if the service reports Preparing again.
    /// </summary>
    private bool isGridSetup;

    private Vector2IntReactiveProperty cursorPosition => service.JoypadPointer;

    void Awake()
    {
        // The status subscription is tied to this component's lifetime through AddTo, so it ends
        // when the object is destroyed.
        service.Status.Subscribe(status =>
        {
            if (status == Statuses.Preparing) SetupGrid();
            UpdateCursorActive();
        }).AddTo(this);
        IControl.OnInputChanged += UpdateCursorActive;
    }

    private void SetupGrid()
    {
        if (isGridSetup) return;
        isGridSetup = true;
        for (int i = 0; i < service.Grid.Height; i++)
        {
            for (int j = 0; j < service.Grid.Width; j++)
            {
                // Row i counts from the top, but the tile is given the pointer coordinate (j,
                // Height-1-i), which counts from the bottom. With Height 3, row 0 becomes y 2. The
                // coordinate arrives through the "Setup" message on the new tile.
                Instantiate(selectionPrefab, selectionParent).SendMessage("Setup", new Vector2Int(j, service.Grid.Height-i-1));
            }
        }
    }

    void OnDestroy()
    {
        // The static event outlives this object, so the handler must be removed or it would run
        // against a destroyed cursor.
        IControl.OnInputChanged -= UpdateCursorActive;
    }

    void UpdateCursorActive()
    {
        cursor.SetActive( IControl.Mode == IControl.Modes.Joypad && service.Status.Value == Statuses.Playing);
    }

    void Update()
    {
        if (IControl.Mode != IControl.Modes.Joypad) return;
        if (service.Status.Value != Statuses.Playing) return;
        var actions = IControl.Actions;
        if (actions.Submit.WasPressed)
        {
            // The pointer's y grows upward while the grid's row index grows downward. With Height
            // 4, pointer y 0 reads row 3. Only a GridEye reacts; on any other item the else-if
            // chain also means no move happens this frame.
            var item = service.Grid[cursorPosition.x, service.Grid.Height - cursorPosition.y - 1];
            if (item is GridEye eye)
            {
                service.Toggle(eye);
                return;
            }
        }
        else if (actions.UpPad.WasPressed || actions.UpPad.WasRepeated)
        {
            // Only one direction is applied per frame because of the else-if chain. The clamp
            // keeps the pointer inside the grid, so pressing Up on the top row leaves y unchanged.
            cursorPosition.y = Mathf.Clamp(cursorPosition.y + 1, 0, service.Grid.Height - 1);
        }
        else if (actions.DownPad.WasPressed || actions.DownPad.WasRepeated)
        {
            cursorPosition.y = Mathf.Clamp(cursorPosition.y - 1, 0, service.Grid.Height - 1);
        }
        else if (actions.LeftPad.WasPressed || actions.LeftPad.WasRepeated)
        {
            cursorPosition.x = Mathf.Clamp(cursorPosition.x - 1, 0, service.Grid.Width - 1);
        }
        else if (actions.RightPad.WasPressed || actions.RightPad.WasRepeated)
        {
            cursorPosition.x = Mathf.Clamp(cursorPosition.x + 1, 0, service.Grid.Width - 1);
        }
    }

    void LateUpdate()
    {
        // Centres the grid on the cursor's parent. With Width 5, x 0 sits at -2 cells and x 4 at +2;
        // with Width 4, at -1.5 and +1.5.
        var target = new Vector2(cursorPosition.x-(service.Grid.Width-1)/2f,cursorPosition.y-(service.Grid.Height-1)/2f)*gridSize;
        // The step is capped at cursorSpeed local units per second, so the cursor glides instead
        // of jumping to the target.
        cursor.transform.localPosition = Vector2.MoveTowards(cursor.transform.localPosition, target, Time.deltaTime * cursorSpeed);
    }

    

}
