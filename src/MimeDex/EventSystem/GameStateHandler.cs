using System;
using System.Collections.Generic;
using MimeDex.Extensions;
using Unity.CustomSerialization;

namespace MimeDex.EventSystem
{
    /// <summary>
    /// What the game is doing. One member per meaning; the other spellings callers use are aliases of it.
    /// Only Normal lets the player act on the map; every other state counts as idling.
    /// </summary>
    public enum GAMESTATES
    {
        /// <summary>Free play: the player walks and interacts.</summary>
        Normal = 0,
        NORMAL = Normal,
        NONE = Normal,
        IDLE = Normal,
        Idle = Normal,
        EXPLORE = Normal,
        GAMEPLAY = Normal,
        GAME = Normal,
        Game = Normal,
        InGame = Normal,
        PLAY = Normal,
        PLAYER = Normal,
        Running = Normal,
        ACTION = Normal,

        /// <summary>A script, cutscene or dialogue plays.</summary>
        CINEMATIC = 1,
        IDLING = CINEMATIC,
        DIALOG_PLAYING = CINEMATIC,
        Talk = CINEMATIC,

        /// <summary>A menu or UI panel is over the map.</summary>
        MENU = 2,
        ONMENU = MENU,
        InGameMenu = MENU,
        UI = MENU,
        STANDBY = MENU,
        SILENT_UNPAUSE = MENU,

        /// <summary>A tutorial holds the game; the cursor is hidden.</summary>
        PAUSED = 3,
        Paused = PAUSED,

        /// <summary>A minigame runs.</summary>
        MINIGAME = 4,
        RUNNING_MINIGAME = MINIGAME,

        /// <summary>A saved game is being loaded.</summary>
        LOADING = 5,

        /// <summary>The player is being teleported to another map.</summary>
        TRANSITION = 6
    }

    /// <summary>Numbers of the game variables with a fixed use.</summary>
    public static class StateVariables
    {
        public const int ItemId = 1;
        public const int SongId = 2;
        public const int DayId = 3;
    }

    /// <summary>The game state, the held item and the map data (variables, switches, collectibles, notes) saved with a game.</summary>
    public class GameStateHandler : Global<GameStateHandler>
    {
        /// <summary>The values saved with a game.</summary>
        [Serializable]
        public class MapData
        {
            public SerializableDictionary<int, int> variables = new SerializableDictionary<int, int>();
            public SerializableDictionary<int, int> switches = new SerializableDictionary<int, int>();
            public SerializableDictionary<int, int> collectibles = new SerializableDictionary<int, int>();
            public SerializableDictionary<int, int> notes = new SerializableDictionary<int, int>();
        }

        /// <summary>Raised with (new state, old state) on every set of State, also when the value is unchanged.</summary>
        public static event Action<GAMESTATES, GAMESTATES> StateChanged;

        GAMESTATES state;
        MapData data = new MapData();
        bool idlingLastFrame;

        public GAMESTATES State
        {
            get => state;
            set
            {
                var old = state;
                state = value;
                StateChanged?.Invoke(value, old);
            }
        }

        /// <summary>True while the player cannot act on the map (a script, menu, tutorial, minigame or loading runs).</summary>
        public static bool IsIdling => Instance.state != GAMESTATES.Normal;

        /// <summary>Whether the game was idling at the end of the last frame.</summary>
        public static bool WasIdling => Instance.idlingLastFrame;

        public static bool Is(GAMESTATES value) => Instance.state == value;

        void LateUpdate()
        {
            idlingLastFrame = state != GAMESTATES.Normal;
        }

        public int GetItem() => GetVariable(StateVariables.ItemId);

        public void SetItem(int id) => SetVariable(StateVariables.ItemId, id);

        public void UnsetItem() => SetItem(0);

        public int GetVariable(int id) => Read(data.variables, id);

        public void SetVariable(int id, int value) => data.variables[id] = value;

        public int GetCollectible(int id) => Read(data.collectibles, id);

        /// <summary>Sets a collectible; one got (from 0 to set) sends Collectible with its ID.</summary>
        public void SetCollectible(int id, int value)
        {
            bool got = GetCollectible(id) == 0 && value != 0;
            data.collectibles[id] = value;
            if (got)
            {
                GameEventBus.DispatchEvent(GameEventBus.EventNames.Collectible, Params.Put("ID", id));
            }
        }

        public MapData GetData() => data;

        /// <summary>Takes the map data of a loaded game.</summary>
        public void SetData(MapData value) => data = value ?? new MapData();

        /// <summary>Starts from empty map data; data taken before stays as it was.</summary>
        public void Reset() => data = new MapData();

        internal static int Read(Dictionary<int, int> values, int id) => values != null && values.TryGetValue(id, out var v) ? v : 0;
    }
}
