/*
 * Saves the game once when a map starts, unless the map was reached by loading a save. It waits
 * out LOADING, then requires the GAME state to hold for ten frames in a row. Any other state
 * cancels the save.
 */
using System.Collections;
using System.Collections.Generic;
using MimeDex.EventSystem;
using MimeDex.Extensions;
using UnityEngine;

namespace Game.Utilities
{
    public class SaveOnEnteringMap : MonoBehaviour
    {
        IEnumerator Start()
        {
            if (TeleportManager.HasParam("justLoaded"))
            {
                yield break;
            }
            while (GameStateHandler.Instance.State == GAMESTATES.LOADING) yield return null;
            int frames = 10;

            for (int i = 0; i < frames; i++)
            {
                if (GameStateHandler.Instance.State != GAMESTATES.GAME) yield break;
                yield return null;
            }

            yield return StartCoroutine(SaveSyncManager.SaveRoutine());
            Debug.Log("Game Saved on entering map!");
        }
    }
}
