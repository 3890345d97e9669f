/*
 * Serializable map from MoodVoices values to the AudioInfo played for each.
 */
using System;
using Game.Utilities;
using Unity.CustomSerialization;

namespace Game.UI
{
    [Serializable]
    public class MoodVoicesDictionary : SerializableDictionary<MoodVoices, AudioInfo> { }
}
