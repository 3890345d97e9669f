/*
 * Serializable float-to-float map, used by CursorCircleScaler to map fields of view to particle
 * scales.
 */
using System;
using Unity.CustomSerialization;

namespace Game.UI
{
    [Serializable]
    public class FloatFloatDictionary : SerializableDictionary<float, float> { }
}
