/*
 * Once EnableGameDelay seconds have passed after Awake, switches the global game state from
 * LOADING to PLAY and leaves any other state unchanged.
 */
using MimeDex.EventSystem;
using MimeDex.Extensions;
using MimeDex.SaveStorage;
using UnityEngine;

public class GameLoadedHelper: MonoBehaviour
{
    public float EnableGameDelay=0.5f;

    private void Awake()
    {
        this.Invoke(() => {
            if (Global<GameStateHandler>.Instance.State == GAMESTATES.LOADING)
            {
                Global<GameStateHandler>.Instance.State = GAMESTATES.PLAY;
            }
        }, EnableGameDelay);
    }
}
