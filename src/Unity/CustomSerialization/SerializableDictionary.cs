using System;
using System.Collections.Generic;
using UnityEngine;

namespace Unity.CustomSerialization
{
    /// <summary>A dictionary the engine can serialize: its entries travel in two lists of keys and values.</summary>
    [Serializable]
    public class SerializableDictionary<K, V> : Dictionary<K, V>, ISerializationCallbackReceiver
    {
        [SerializeField] List<K> keys = new List<K>();
        [SerializeField] List<V> values = new List<V>();

        public void OnBeforeSerialize()
        {
            keys = new List<K>(Keys);
            values = new List<V>(Values);
        }

        public void OnAfterDeserialize()
        {
            Clear();
            for (int i = 0; i < keys.Count && i < values.Count; i++)
            {
                this[keys[i]] = values[i];
            }
        }
    }
}
