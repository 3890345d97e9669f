/*
 * Keeps one prefab instance per item of an observable list. Initialize creates instances for the
 * existing items, then follows inserts and removals, and each change re-sends every instance its
 * index. Events from instances feed one private event, and On subscribes a handler for a single
 * key that receives the sender's list index.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MimeDex.Extensions
{
    [System.Serializable]
    public class Instantiator<T>
    {
        public GameObject Prefab;
        public Transform Parent;

        private ObservableList<T> models;
        protected object[] DefaultParams;

        public List<IPrefabInstantiable> Instances { get; private set; }
        public IPrefabInstantiable this[int index]
        {
            get
            {
                return Instances[index];
            }
        }

        public Instantiator()
        {
            Instances = new List<IPrefabInstantiable>();
        }

        /// <summary>
        /// Call this once. Each call appends instances for all current items and subscribes the
        /// list handlers again.
        /// </summary>
        public void Initialize(ObservableList<T> models,params object[] parameters)
        {
            DefaultParams = parameters;
            this.models = models;

            foreach (T model in models)
            {
                var instance = CreateInstance(model);
                Instances.Add(instance);
            }

            this.models.OnInsert += OnInsert;
            this.models.OnRemove += OnRemove;
        }

        private void OnRemove(T value, int index)
        {
            Destroy(index);
        }

        private void OnInsert(T value, int index)
        {
            Insert(value, index);
        }

        protected IPrefabInstantiable CreateInstance(T model)
        {
            var instance = Object.Instantiate(Prefab, Parent).GetComponent<IPrefabInstantiable>();
            
            if (instance != null)
            {
                // The index given at mount is the current count. After a mid-list Insert, the
                // SetParamsAll that follows sends each instance its real position.
                instance.OnMount(model, Instances.Count, DefaultParams);
                instance.OnEvent += (item, eventKey, parameters) => OnEvent(item, eventKey, parameters); ;
            }
            else
            {
                Debug.LogWarning("No such instantiable class defined in the prefab");
            }

            // A prefab without an IPrefabInstantiable gives null, and callers still add that null
            // to Instances.
            return instance;
        }

        protected void Destroy(int index)
        {
            Object.Destroy(Instances[index].gameObject);
            Instances.RemoveAt(index);
            // After a removal, every remaining instance gets OnUpdate with its new index and no
            // parameters.
            SetParamsAll();
        }

        protected void Insert(T value, int position)
        {
            Instances.Insert(position, CreateInstance(value));
            SetParamsAll();
    }

    public void SetParamsAll(params object[] parameters)
        {
            for (int i = 0; i < Instances.Count; i++) SetParams(i, parameters);
    }

    public void SetParams(int index, params object[] parameters)
        {
            var instance = Instances[index];

            if (instance != null)
            {
                instance.OnUpdate(index, parameters);
            }
            else
            {
                Debug.LogWarning("No such instantiable class defined in the prefab");
            }
        }


        private event PrefabInstantiableDelegate OnEvent = (a, b, c) => { };

        public PrefabInstantiableDelegate On(string key,System.Action<int,Params> action)
        {
            PrefabInstantiableDelegate makeshift = (item, eventKey, parameters) =>
           {
                if (key != eventKey) return;

               // The sender is found by reference, giving -1 if it is no longer in Instances.
               action(Instances.FindIndex(e => e == item), Params.Put(parameters));
           };
            this.OnEvent += makeshift;
            // Returning the wrapper lets the caller pass it to Off. The original action would not
            // match any subscribed handler.
            return makeshift;
        }

        public void Off(string key, PrefabInstantiableDelegate action)
        {
            if (action != null && OnEvent != null) this.OnEvent -= action;
        }
    }
}
