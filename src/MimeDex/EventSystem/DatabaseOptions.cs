using System;
using System.Collections.Generic;
using System.Linq;
using MimeDex.Extensions;

namespace MimeDex.EventSystem
{
    /// <summary>A letter that conditions can use as X[id] or X[#name#]: where its values are read and written.</summary>
    public class DatabaseOptionEntry
    {
        public string Key;
        public string Name;
        public Func<IEnumerable<InventoryDatabase.ILiteral>> GetDatabase;
        public Func<int, int> GetValue;
        public Action<int, int> SetValue;
    }

    /// <summary>Registers an extra condition letter when the game's options are set up.</summary>
    public interface IDatabaseOptions
    {
        void Init();
    }

    /// <summary>
    /// The condition letters. V (variables), S (switches), C (collectibles) and I (items held) are built in; on first use every
    /// IDatabaseOptions class of the game is made and its Init called, so it can add its own (achievements add A).
    /// </summary>
    public static class DatabaseOptions
    {
        static Dictionary<string, DatabaseOptionEntry> entries;

        public static Dictionary<string, DatabaseOptionEntry> Entries
        {
            get
            {
                if (entries == null)
                {
                    entries = new Dictionary<string, DatabaseOptionEntry>();
                    RegisterMapEntry("V", "Variables", d => d.variables);
                    RegisterMapEntry("S", "Switches", d => d.switches);
                    RegisterEntry("C", new DatabaseOptionEntry
                    {
                        Key = "C",
                        Name = "Collectibles",
                        GetDatabase = () => InventoryDatabase.Instance.Collectibles,
                        GetValue = id => Global<GameStateHandler>.Instance.GetCollectible(id),
                        SetValue = (id, value) => Global<GameStateHandler>.Instance.SetCollectible(id, value)
                    });
                    RegisterEntry("I", new DatabaseOptionEntry
                    {
                        Key = "I",
                        Name = "Items",
                        GetDatabase = () => InventoryDatabase.Instance.Items,
                        GetValue = id => Global<PlayerState>.Instance.GetItem(id),
                        SetValue = (id, value) => Global<PlayerState>.Instance.SetItem(id, value)
                    });
                    var options = typeof(IDatabaseOptions).Assembly.GetTypes()
                        .Where(t => typeof(IDatabaseOptions).IsAssignableFrom(t) && !t.IsAbstract && !t.IsInterface);
                    foreach (var type in options)
                    {
                        ((IDatabaseOptions)Activator.CreateInstance(type)).Init();
                    }
                }
                return entries;
            }
        }

        public static void RegisterEntry(string letter, DatabaseOptionEntry entry)
        {
            (entries ?? Entries)[letter] = entry;
        }

        static void RegisterMapEntry(string letter, string name, Func<GameStateHandler.MapData, Dictionary<int, int>> values)
        {
            RegisterEntry(letter, new DatabaseOptionEntry
            {
                Key = letter,
                Name = name,
                GetValue = id => GameStateHandler.Read(values(Global<GameStateHandler>.Instance.GetData()), id),
                SetValue = (id, value) => values(Global<GameStateHandler>.Instance.GetData())[id] = value
            });
        }
    }
}
