/*
 * Lets Unity's serializer and XmlSerializer both save the dictionary. For Unity, entries are
 * copied into two parallel lists before saving and rebuilt from them after loading. For XML, each
 * entry is written and read as an item element whose key and value are strings in the invariant
 * culture, so K and V must be types that Convert.ChangeType can build from a string.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using UnityEngine;

namespace Unity.CustomSerialization
{
    /// <summary>
    /// A dictionary the engine can serialize: its entries travel in two lists of keys and values; in an XML save each entry is an
    /// item element with key and value attributes.
    /// </summary>
    [Serializable]
    public class SerializableDictionary<K, V> : Dictionary<K, V>, ISerializationCallbackReceiver, IXmlSerializable
    {
        [SerializeField] List<K> keys = new List<K>();
        [SerializeField] List<V> values = new List<V>();

        public SerializableDictionary()
        {
        }

        public SerializableDictionary(IDictionary<K, V> entries) : base(entries)
        {
        }

        public void OnBeforeSerialize()
        {
            // Keys and Values enumerate in the same order, so index i in both lists belongs to the
            // same entry.
            keys = new List<K>(Keys);
            values = new List<V>(Values);
        }

        public void OnAfterDeserialize()
        {
            Clear();
            // Stops at the shorter list, so an unmatched key or value is dropped. A repeated key
            // keeps its last value, because the indexer overwrites.
            for (int i = 0; i < keys.Count && i < values.Count; i++)
            {
                this[keys[i]] = values[i];
            }
        }
    
        public XmlSchema GetSchema() => null;

        public void ReadXml(XmlReader reader)
        {
            Clear();
            // Must be read before ReadStartElement moves past the wrapper element; an empty
            // wrapper has no end element left to read.
            bool empty = reader.IsEmptyElement;
            reader.ReadStartElement();
            if (empty)
            {
                return;
            }
            while (reader.MoveToContent() == XmlNodeType.Element)
            {
                // A missing attribute gives null, and Convert.ChangeType throws when asked to turn
                // null into a value type.
                this[Parse<K>(reader.GetAttribute("key"))] = Parse<V>(reader.GetAttribute("value"));
                // Skip moves past the whole item element, including any content inside it, onto
                // the next sibling.
                reader.Skip();
            }
            reader.ReadEndElement();
        }

        public void WriteXml(XmlWriter writer)
        {
            foreach (var pair in this)
            {
                writer.WriteStartElement("item");
                writer.WriteAttributeString("key", Convert.ToString(pair.Key, CultureInfo.InvariantCulture));
                writer.WriteAttributeString("value", Convert.ToString(pair.Value, CultureInfo.InvariantCulture));
                writer.WriteEndElement();
            }
        }

        static T Parse<T>(string text) => (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
    }
}
