using System.Collections;
using UnityEngine;

/// <summary>A component seen through an interface: its game object and its coroutines.</summary>
public interface IComponent
{
    GameObject gameObject { get; }

    Coroutine StartCoroutine(IEnumerator routine);
}
