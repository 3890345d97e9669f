/*
 * Serializable map from cursor names to anchor offsets, read by CursorPool.
 */
using System;
using Unity.CustomSerialization;
using UnityEngine;

namespace Game.UI
{
    [Serializable]
    public class CursorDataDictionary : SerializableDictionary<string, Vector2> {}
}
