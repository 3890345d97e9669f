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
    /// The game is in TRANSITION while the map loads; once it has loaded, before its objects start, the player (tagged "Player")
    /// is put at the "spawnPosition" parameter when there is one and the game takes the given state.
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
            handler.State = state;
        };
        return operation;
    }

    /// <summary>Loads the map with no parameters; the game is LOADING there until the scene lets it play.</summary>
    public static YieldInstruction LightTeleport(string map) => Teleport(map, null);

    public static void Reset() => parameters = new Params();
}
