using System.Collections;
using MimeDex.EventSystem;
using MimeDex.Extensions;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>Moves the game to another scene; the parameters of the last move stay readable there until the next one.</summary>
public static class TeleportManager
{
    static Params parameters = new Params();

    public static T Param<T>(string key) => parameters.Get<T>(key);

    public static bool HasParam(string key) => parameters.Has(key);

    /// <summary>
    /// The game is in TRANSITION while the map loads and while its objects start (a spawn point acts then); once it has loaded,
    /// the player (tagged "Player") is put at the "spawnPosition" parameter when there is one, and a frame later the game
    /// takes the given state.
    /// </summary>
    public static AsyncOperation Teleport(string map, Params values, GAMESTATES state = GAMESTATES.LOADING)
    {
        parameters = values ?? new Params();
        var handler = Global<GameStateHandler>.Instance;
        handler.State = GAMESTATES.TRANSITION;
        var operation = SceneManager.LoadSceneAsync(map);
        operation.completed += _ =>
        {
            var player = Globals.Player;
            if (player && HasParam("spawnPosition"))
            {
                var spawn = Param<Vector2>("spawnPosition");
                player.transform.position = new Vector3(spawn.x, spawn.y, player.transform.position.z);
            }
            handler.StartCoroutine(TakeState(handler, state));
        };
        return operation;
    }

    static IEnumerator TakeState(GameStateHandler handler, GAMESTATES state)
    {
        yield return null;
        handler.State = state;
    }

    /// <summary>A plain load with no parameters: the game is LOADING there until the scene lets it play.</summary>
    public static YieldInstruction LightTeleport(string map)
    {
        parameters = new Params();
        Global<GameStateHandler>.Instance.State = GAMESTATES.LOADING;
        return SceneManager.LoadSceneAsync(map);
    }

    public static void Reset() => parameters = new Params();
}
