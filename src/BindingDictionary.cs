using System;
using Unity.CustomSerialization;

/// <summary>Named objects a script refers to by name (speakers, sounds, tween subjects).</summary>
[Serializable]
public class BindingDictionary : SerializableDictionary<string, UnityEngine.Object>
{
}
