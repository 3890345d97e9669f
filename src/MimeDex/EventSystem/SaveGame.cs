using System;
using MimeDex.Extensions;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace MimeDex.EventSystem
{
    /// <summary>A saved game: the player's place, facing and animation, the player and map data, the scene and the camera.</summary>
    [Serializable]
    public class SaveGame
    {
        /// <summary>A position or camera value the save does not hold (an ending or chapter save): the scene keeps its own.</summary>
        public const float Unset = -999;

        /// <summary>The scene a save without a scene (New Game+) starts in.</summary>
        public static string NewGameScene;

        public float playerX = Unset;
        public float playerY = Unset;
        public int playerFlip;
        public int playerAnimation;
        public PlayerState.PlayerData playerData = new PlayerState.PlayerData();
        public GameStateHandler.MapData mapData = new GameStateHandler.MapData();
        public DateTime time;
        public string sceneName;
        public float cameraZ = Unset;
        public Vector3 cameraOffset;

        /// <summary>A save made at an ending, or a blank chapter start, names no scene: the game starts over with its data.</summary>
        public bool IsNewGame => string.IsNullOrEmpty(sceneName);

        public static bool Exists(string file) => SaveService.GetStrategy().Exists(file);

        public static SaveGame Load(string file) => SaveService.GetStrategy().Load<SaveGame>(file);

        /// <summary>The game as it is now.</summary>
        internal static SaveGame Capture()
        {
            var save = new SaveGame
            {
                playerData = Global<PlayerState>.Instance.GetData(),
                mapData = Global<GameStateHandler>.Instance.GetData(),
                time = DateTime.UtcNow,
                sceneName = SceneManager.GetActiveScene().name
            };
            var player = Globals.Player;
            if (player)
            {
                save.playerX = player.transform.position.x;
                save.playerY = player.transform.position.y;
                var sprite = Globals.PlayerSprite;
                save.playerFlip = sprite.transform.localScale.x < 0 ? 1 : 0;
                var animator = sprite.GetComponent<Animator>();
                save.playerAnimation = animator ? animator.GetCurrentAnimatorStateInfo(0).fullPathHash : 0;
            }
            var camera = Camera.main;
            if (camera)
            {
                save.cameraZ = camera.transform.position.z;
                save.cameraOffset = player ? (Vector3)((Vector2)(camera.transform.position - player.transform.position)) : Vector3.zero;
            }
            return save;
        }

        /// <summary>Takes the saved data and loads the saved scene, where the player is put back as saved (shown or hidden).</summary>
        public void ApplySave(bool playerShow)
        {
            Global<PlayerState>.Instance.SetData(playerData);
            Global<GameStateHandler>.Instance.SetData(mapData);
            var parameters = Params.Put("justLoaded", true);
            if (playerX != Unset)
            {
                parameters["spawnPosition"] = new Vector2(playerX, playerY);
            }
            TeleportManager.Teleport(IsNewGame ? NewGameScene : sceneName, parameters, GAMESTATES.LOADING).completed += _ => PutBack(playerShow);
        }

        void PutBack(bool playerShow)
        {
            var player = Globals.Player;
            if (!player)
            {
                return;
            }
            var sprite = Globals.PlayerSprite;
            sprite.SetActive(playerShow);
            var scale = sprite.transform.localScale;
            scale.x = Mathf.Abs(scale.x) * (playerFlip == 1 ? -1 : 1);
            sprite.transform.localScale = scale;
            var animator = sprite.GetComponent<Animator>();
            if (animator && playerAnimation != 0)
            {
                animator.Play(playerAnimation, 0);
            }
            var camera = Camera.main;
            if (camera && cameraZ != Unset)
            {
                camera.transform.position = player.transform.position + cameraOffset + new Vector3(0, 0, cameraZ - player.transform.position.z);
            }
        }
    }
}
