using System;
using System.Collections.Generic;
using MimeDex.Extensions;
using Unity.CustomSerialization;

namespace MimeDex.EventSystem
{
    /// <summary>The player's saved state: how many of each item the player holds.</summary>
    public class PlayerState : Global<PlayerState>
    {
        /// <summary>The values saved with a game.</summary>
        [Serializable]
        public class PlayerData
        {
            public SerializableDictionary<int, int> items = new SerializableDictionary<int, int>();

            public PlayerData Clone() => new PlayerData { items = new SerializableDictionary<int, int>(items) };
        }

        PlayerData data = new PlayerData();

        /// <summary>While set, the player cannot be moved by the controls.</summary>
        public bool Locked { get; set; }

        public int GetItem(int id) => GameStateHandler.Read(data.items, id);

        /// <summary>Sets the count of an item; a rise sends TAKE_ITEM with its ID.</summary>
        public void SetItem(int id, int amount)
        {
            bool taken = amount > GetItem(id);
            data.items[id] = amount;
            if (taken)
            {
                GameEventBus.DispatchEvent(GameEventBus.EventNames.TAKE_ITEM, Params.Put("ID", id));
            }
        }

        public PlayerData GetData() => data;

        /// <summary>Takes the player data of a loaded game.</summary>
        public void SetData(PlayerData value) => data = value ?? new PlayerData();

        public void Reset() => data = new PlayerData();
    }
}
