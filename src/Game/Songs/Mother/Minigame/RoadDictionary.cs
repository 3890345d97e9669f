/*
 * Non-generic subclass of SerializableDictionary mapping directions to sprite renderers.
 */
using System;
using Game.Utilities;
using Unity.CustomSerialization;
using UnityEngine;

namespace Game.Songs.Mother.Minigame
{
    [Serializable]
    public class RoadDictionary : SerializableDictionary<Directions4, SpriteRenderer>
    {
    }
}
