/*
 * Concrete string-to-GameObject SerializableDictionary, marked Serializable so it can be stored in
 * serialized fields.
 */
using UnityEngine;
using Unity.CustomSerialization;

[System.Serializable]
public class StringGameObjectDictionary : SerializableDictionary<string, GameObject> { }
