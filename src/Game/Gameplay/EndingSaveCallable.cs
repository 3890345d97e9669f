/*
 * Writes the save that follows an ending. SaveAndReset resets the player and map state, then
 * copies collectibles from the old map data into the fresh data: first the ending IDs, then all
 * collectibles. It keeps notes 31 to 33 if they were present and saves a SaveGame with unset
 * position and camera values over the current file. EndingSaveUtils holds the ending collectible
 * IDs, and IsNewGamePlus is true when any of them has a nonzero value in the live game state.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using MimeDex.EventSystem;
using MimeDex.Extensions;

namespace Game.Gameplay
{
    public static class EndingSaveUtils
    {
        public static int[] ENDING_COLLECTIBLES = new[]{21, 22, 23, 24};

        public static bool HasCollectible(this SaveGame saveGame, int id)
        {
            return saveGame.mapData.collectibles.ContainsKey(id);
        }

        public static bool IsNewGamePlus => ENDING_COLLECTIBLES.Any(
            (e) => Global<GameStateHandler>.Instance.GetCollectible(e) != 0
        );
    }

    /// <summary>
    /// Handle ending save game data:
    /// reset all state to initial game state, keep ending collectibles and notes,
    /// and save it to the current save file
    /// </summary>
    public class EndingSaveCallable : MonoBehaviour, IEventCallable
    {
        [EventCallable(null)]
        protected IEnumerator SaveAndReset()
        {
            string currentSave = SaveService.CurrentFile;

            // Without a current save file, nothing is reset or written.
            if (currentSave == null)
                yield break;
            
            PlayerState state = Global<PlayerState>.Instance;
            GameStateHandler gameState = Global<GameStateHandler>.Instance;

            // reset player
            state.Reset();

            // copy ending collectibles collected in this save to the NG+
            // notes activates ending song should be kept
            GameStateHandler.MapData oldMapData = gameState.GetData();

            // The old map data is fetched before Reset and the fresh data after it; the copying
            // below moves values from the former into the latter.
            gameState.Reset();

            GameStateHandler.MapData emptyMapData = gameState.GetData();

            // The loop over all collectibles below writes these same keys again whenever the old
            // collectibles are present.
            foreach (int id in EndingSaveUtils.ENDING_COLLECTIBLES) 
                CopyCollectible(oldMapData, emptyMapData, id);

            // copy collectibles
            if (oldMapData.collectibles != null)
                foreach (var collectible in oldMapData.collectibles) 
                    emptyMapData.collectibles[collectible.Key] = collectible.Value;

            // copy notes activates
            for (int i = 31; i <= 33; i++)
                if (oldMapData.notes.ContainsKey(i))
                    emptyMapData.notes[i] = 1;

            // save whole game state
            SaveGame save = new SaveGame {
                playerX = SaveGame.Unset,
                playerY = SaveGame.Unset,
                playerFlip = 0,
                playerAnimation = 0,
                playerData = state.GetData().Clone(),
                mapData = emptyMapData,
                time = System.DateTime.UtcNow,
                sceneName = null,
                cameraZ = SaveGame.Unset,
                cameraOffset = Vector3.one * SaveGame.Unset
            };

            // Save is the only working method on this adapter, and it writes to the same file that
            // was current.
            EndingSaveAdapter adapter = new EndingSaveAdapter(save);
            adapter.Save(currentSave);

            yield return null;
        }

        static void CopyCollectible(GameStateHandler.MapData oldData, GameStateHandler.MapData emptyData, int ID)
        {
            // An ID missing from the old data is left as Reset produced it.
            if (oldData.collectibles.ContainsKey(ID))
                emptyData.collectibles[ID] = oldData.collectibles[ID];
        }
    }
}
