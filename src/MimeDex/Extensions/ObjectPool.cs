using System.Collections.Generic;
using UnityEngine;

namespace MimeDex.Extensions
{
    /// <summary>Copies of a prefab under an owner, reused: allocating shows a free copy (or makes one), freeing hides it for later.</summary>
    public class ObjectPool<T> where T : Component
    {
        readonly Stack<T> free = new Stack<T>();
        readonly GameObject prefab;
        readonly MonoBehaviour owner;

        public ObjectPool(int preallocated, GameObject prefab, MonoBehaviour owner)
        {
            this.prefab = prefab;
            this.owner = owner;
            for (int i = 0; i < preallocated; i++)
            {
                Free(Object.Instantiate(prefab, owner.transform).GetComponent<T>());
            }
        }

        public T Allocate()
        {
            var item = free.Count > 0 ? free.Pop() : Object.Instantiate(prefab, owner.transform).GetComponent<T>();
            item.gameObject.SetActive(true);
            return item;
        }

        public void Free(T item)
        {
            item.gameObject.SetActive(false);
            free.Push(item);
        }
    }
}
