using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml;
using UnityEngine;

namespace MimeDex.EventSystem
{
    /// <summary>The game's catalogue of items, notes, songs, collectibles and achievements, read from Resources/InventoryDatabase.</summary>
    public class InventoryDatabase
    {
        /// <summary>An entry that conditions can name: X[id] or X[#name#].</summary>
        public interface ILiteral
        {
            int Key { get; }

            string Name { get; }
        }

        /// <summary>An entry that can be shown as obtained.</summary>
        public interface ICollectible : ILiteral
        {
            Sprite Image { get; }
        }

        /// <summary>The fields every entry has.</summary>
        public abstract class Entry : ICollectible
        {
            public int ID;
            public string Name;
            public Sprite Icon;

            public int Key => ID;

            string ILiteral.Name => Name;

            public Sprite Image => Icon;
        }

        /// <summary>An inventory item.</summary>
        public class Item : Entry
        {
            public bool IsKeyItem;
            public bool IsPreviewable;
            public Sprite IconGlow;
        }

        /// <summary>A collectible; finding it unlocks its achievement.</summary>
        public class Collectible : Entry
        {
            public int Order;
            public int AchievementID;
        }

        /// <summary>A note of a song (a kind of collectible, as BoxCommand's ?? chain of them needs).</summary>
        public class Note : Collectible
        {
        }

        /// <summary>A song (a kind of collectible).</summary>
        public class Song : Collectible
        {
        }

        /// <summary>An achievement.</summary>
        public class Achievement : Entry
        {
        }

        /// <summary>Two items that combine into a third.</summary>
        class Combination
        {
            public int A;
            public int B;
            public int Result;
        }

        static InventoryDatabase instance;

        public List<Item> Items = new List<Item>();
        public List<Note> Notes = new List<Note>();
        public List<Song> Songs = new List<Song>();
        public List<Collectible> Collectibles = new List<Collectible>();
        public List<Achievement> Achievements = new List<Achievement>();
        List<Combination> Combinations = new List<Combination>();

        public static InventoryDatabase Instance => instance ?? (instance = Load());

        /// <summary>The item two items make, in either order; -1 when they do not combine.</summary>
        public int GetCombination(int a, int b)
        {
            var found = Combinations.FirstOrDefault(c => (c.A == a && c.B == b) || (c.A == b && c.B == a));
            return found == null ? -1 : found.Result;
        }

        /// <summary>Each element fills the list named after it plus "s"; its attributes set the fields of the same names (a sprite
        /// by its path in Resources).</summary>
        static InventoryDatabase Load()
        {
            var db = new InventoryDatabase();
            var doc = new XmlDocument();
            doc.LoadXml(Resources.Load<TextAsset>("InventoryDatabase").text);
            foreach (var element in doc.DocumentElement.ChildNodes.OfType<XmlElement>())
            {
                var list = (IList)typeof(InventoryDatabase).GetField(element.Name + "s", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(db);
                var entry = Activator.CreateInstance(list.GetType().GetGenericArguments()[0], true);
                foreach (XmlAttribute attribute in element.Attributes)
                {
                    var field = entry.GetType().GetField(attribute.Name);
                    field.SetValue(entry, field.FieldType == typeof(Sprite)
                        ? Resources.Load<Sprite>(attribute.Value)
                        : Convert.ChangeType(attribute.Value, field.FieldType, CultureInfo.InvariantCulture));
                }
                list.Add(entry);
            }
            return db;
        }
    }
}
