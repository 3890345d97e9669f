/*
 * Contract for items built from a prefab. OnMount receives a model and an index, OnUpdate receives
 * an index, and OnEvent raises keyed events with extra parameters.
 */
using UnityEngine;

namespace MimeDex.Extensions
{
    public delegate void PrefabInstantiableDelegate(IPrefabInstantiable item, string key, params object[] parameters);
    public interface IPrefabInstantiable
    {
        event PrefabInstantiableDelegate OnEvent;

        void OnMount(object model, int index, params object[] parameters);
        void OnUpdate(int index, params object[] parameters);

        GameObject gameObject { get; }
    }
}
