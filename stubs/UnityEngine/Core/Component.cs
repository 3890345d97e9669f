// Stand-in for UnityEngine's Component, Behaviour and MonoBehaviour (engine, not rebuilt): lookups, enabling, coroutines, Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>A part of a GameObject.</summary>
    public partial class Component : Object
    {
        [NonSerialized] GameObject owner;
        [NonSerialized] internal bool awakened;

        internal void Attach(GameObject go)
        {
            owner = go;
        }

        public GameObject gameObject => owner;

        public Transform transform => owner?.transform;

        public override string name
        {
            get => owner != null ? owner.name : base.name;
            set
            {
                if (owner != null)
                {
                    owner.name = value;
                }
            }
        }

        public string tag
        {
            get => owner.tag;
            set => owner.tag = value;
        }

        public bool CompareTag(string t) => owner.CompareTag(t);

        public T GetComponent<T>() => owner.GetComponent<T>();

        public Component GetComponent(Type type) => owner.GetComponent(type);

        public bool TryGetComponent<T>(out T component) => owner.TryGetComponent(out component);

        public T[] GetComponents<T>() => owner.GetComponents<T>();

        public T GetComponentInChildren<T>() => owner.GetComponentInChildren<T>();

        public T[] GetComponentsInChildren<T>() => owner.GetComponentsInChildren<T>();

        public T[] GetComponentsInChildren<T>(bool includeInactive) => owner.GetComponentsInChildren<T>(includeInactive);

        public void GetComponentsInChildren<T>(List<T> results) => owner.GetComponentsInChildren(false, results);

        public T GetComponentInParent<T>() => owner.GetComponentInParent<T>();

        public T[] GetComponentsInParent<T>() => owner.GetComponentsInParent<T>();

        public void SendMessage(string methodName) => owner.SendMessage(methodName);

        public void SendMessage(string methodName, object value) => owner.SendMessage(methodName, value);

        public void SendMessage(string methodName, object value, SendMessageOptions options) => owner.SendMessage(methodName, value, options);

        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
            => owner.SendMessageUpwards(methodName, value, options);

        internal override void OnDestroyed()
        {
            base.OnDestroyed();
            owner?.components.Remove(this);
        }
    }

    /// <summary>A component that can be enabled and disabled.</summary>
    public partial class Behaviour : Component
    {
        [SerializeField] bool m_Enabled = true;
        [NonSerialized] internal bool enableCalled;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value)
                {
                    return;
                }
                m_Enabled = value;
                if (gameObject != null && gameObject.activeInHierarchy && awakened && !destroyed)
                {
                    if (value)
                    {
                        EngineLoop.Enable(this);
                    }
                    else
                    {
                        EngineLoop.Disable(this);
                    }
                }
            }
        }

        public bool isActiveAndEnabled => m_Enabled && gameObject != null && gameObject.activeInHierarchy && !destroyed;
    }

    /// <summary>The base of the game's scripts: engine messages, coroutines and delayed calls.</summary>
    public partial class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool started;
        [NonSerialized] internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        #region Coroutines

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            if (!gameObject.activeInHierarchy || destroyed)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{name}' is inactive!");
                return null;
            }
            var co = new Coroutine(this, routine);
            coroutines.Add(co);
            EngineLoop.StartRoutine(co);
            return co;
        }

        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);

        public Coroutine StartCoroutine(string methodName, object value)
        {
            var method = EngineLoop.FindMessage(GetType(), methodName, value);
            var routine = (IEnumerator)EngineLoop.Call(this, method, method.GetParameters().Length == 0 ? null : new[] { value });
            return StartCoroutine(routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            routine?.Stop();
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (var co in coroutines.Where(c => c.Root == routine).ToArray())
            {
                co.Stop();
            }
        }

        public void StopAllCoroutines()
        {
            foreach (var co in coroutines.ToArray())
            {
                co.Stop();
            }
        }

        #endregion

        #region Invoke

        /// <summary>
        /// A repeat rate of zero or less makes a single delayed call in this stub, unlike Unity,
        /// which throws for a rate that small.
        /// </summary>
        public void InvokeRepeating(string methodName, float time, float repeatRate) => EngineLoop.AddInvoke(this, methodName, time, repeatRate);

        public void CancelInvoke(string methodName) => EngineLoop.CancelInvokes(this, methodName);

        #endregion
    }
}
