/*
 * Highlights one grid tile for the joypad. Setup stores the tile's cell, and the animator flag is
 * true only in joypad mode while the pointer equals that cell. The flag is rechecked whenever the
 * pointer or the input mode changes.
 */
using Game.Songs.Forest.Minigame;
using Game.Utilities.StateX;
using UniRx;
using UnityEngine;

public class JoypadTileSelector : MonoBehaviour
{
    private readonly EyesService service = StateManager.Put<EyesService>();
    [Required("$name$ is <b>required</b>.")]
    [SerializeField] protected Animator animator;
    [AnimatorParameter]
    [SerializeField] protected string activeParameterName;
    private Vector2Int position;

    void Start()
    {
        service.JoypadPointer.Subscribe(value =>
        {
            UpdateCursorActive();
        }).AddTo(this);
        // Sets the flag right away so the tile is correct before the pointer next moves.
        UpdateCursorActive();
        IControl.OnInputChanged += UpdateCursorActive;
    }

    void OnDestroy()
    {
        // The static event outlives this tile, so the handler must be removed on destroy.
        IControl.OnInputChanged -= UpdateCursorActive;
    }

    void UpdateCursorActive()
    {
        animator.SetBool(activeParameterName,IControl.Mode == IControl.Modes.Joypad && service.JoypadPointer.Value == position);
    }

    /// <summary>
    /// Reached through SendMessage("Setup"), which runs right after Instantiate and before Start,
    /// so the cell is known when Start first checks it.
    /// </summary>
    protected void Setup(Vector2Int position)
    {
        this.position = position;
    }
}
