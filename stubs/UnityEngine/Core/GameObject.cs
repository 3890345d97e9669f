// Stand-in for UnityEngine.GameObject (engine, not rebuilt): components, activation, tags, layers, Find and messages.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>An object in a scene: a transform and the components it holds.</summary>
    public sealed partial class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Scene sceneOfRoot;
        bool active = true;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, new Type[0])
        {
        }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            sceneOfRoot = SceneManager.GetActiveScene();
            EngineLoop.Register(this);
            var transformType = components.FirstOrDefault(t => typeof(Transform).IsAssignableFrom(t)) ?? typeof(Transform);
            AttachNew(transformType);
            foreach (var type in components.Where(t => !typeof(Transform).IsAssignableFrom(t)))
            {
                AddComponent(type);
            }
        }

        /// <summary>An empty object: one the cloner fills from its original, or (not in the world) part of a prefab asset.</summary>
        internal GameObject(string name, bool empty, bool asset = false)
        {
            this.name = name;
            isAsset = asset;
            sceneOfRoot = SceneManager.GetActiveScene();
            if (!asset)
            {
                EngineLoop.Register(this);
            }
        }

        /// <summary>Part of a prefab asset: never awake, never found, only instantiated.</summary>
        internal bool isAsset;

        public Transform transform { get; internal set; }

        public GameObject gameObject => this;

        /// <summary>
        /// Any string is accepted as a tag in this stub, unlike Unity, which throws when a tag is
        /// set that is not defined in the project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        /// <summary>
        /// Any int is stored as the layer here, unlike Unity, which only allows layers 0 to 31 and
        /// logs an error for any other value.
        /// </summary>
        public int layer { get; set; }

        public bool activeSelf => active;

        public bool activeInHierarchy => active && !destroyed && !isAsset && (transform == null || transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public Scene scene => transform.root.gameObject.sceneOfRoot;

        internal void SetScene(Scene s)
        {
            sceneOfRoot = s;
        }

        internal void SetActiveRaw(bool value)
        {
            active = value;
        }

        public void SetActive(bool value)
        {
            if (active == value)
            {
                return;
            }
            bool wasActive = activeInHierarchy;
            active = value;
            if (!wasActive && activeInHierarchy)
            {
                EngineLoop.Activate(this);
            }
            else if (wasActive && !activeInHierarchy)
            {
                EngineLoop.Deactivate(this);
            }
        }

        /// <summary>
        /// In this stub the tag is compared as a plain string, and an undefined tag simply gives
        /// false, unlike Unity, which logs an error when asked to compare against a tag that is not
        /// defined.
        /// </summary>
        public bool CompareTag(string t) => tag == t;

        #region Components

        internal Component AttachNew(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            Cloner.InitSerializedDefaults(c, 0);
            c.Attach(this);
            if (c is Transform t)
            {
                transform = t;
                components.Insert(0, c);
            }
            else
            {
                components.Add(c);
            }
            return c;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                return ReplaceTransform(type);
            }
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (var needed in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                {
                    if (needed != null && !needed.IsAbstract && !needed.IsInterface && typeof(Component).IsAssignableFrom(needed) && GetComponent(needed) == null)
                    {
                        AddComponent(needed);
                    }
                }
            }
            var c = AttachNew(type);
            if (activeInHierarchy)
            {
                EngineLoop.Awaken(c);
            }
            return c;
        }

        Component ReplaceTransform(Type type)
        {
            if (type.IsInstanceOfType(transform))
            {
                return transform;
            }
            var old = transform;
            var t = (Transform)Activator.CreateInstance(type, true);
            t.Attach(this);
            t.TakeOver(old);
            components[components.IndexOf(old)] = t;
            transform = t;
            old.destroyed = true;
            return t;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type) => components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public T[] GetComponents<T>() => components.Where(c => c is T && !c.destroyed).Cast<T>().ToArray();

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

        public T GetComponentInChildren<T>(bool includeInactive) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive) => Hierarchy(includeInactive).SelectMany(g => g.GetComponents<T>()).ToArray();

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            results.AddRange(GetComponentsInChildren<T>(includeInactive));
        }

        public T GetComponentInParent<T>() => GetComponentInParent<T>(false);

        public T GetComponentInParent<T>(bool includeInactive) => GetComponentsInParent<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInParent<T>() => GetComponentsInParent<T>(false);

        public T[] GetComponentsInParent<T>(bool includeInactive) => Ancestors(includeInactive).SelectMany(g => g.GetComponents<T>()).ToArray();

        /// <summary>This object and its descendants, depth first; inactive ones only when asked.</summary>
        internal IEnumerable<GameObject> Hierarchy(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                yield break;
            }
            yield return this;
            foreach (var child in transform.children.ToArray())
            {
                foreach (var g in child.gameObject.Hierarchy(includeInactive))
                {
                    yield return g;
                }
            }
        }

        IEnumerable<GameObject> Ancestors(bool includeInactive)
        {
            for (var t = transform; t != null; t = t.parent)
            {
                if (includeInactive || t.gameObject.activeInHierarchy)
                {
                    yield return t.gameObject;
                }
            }
        }

        #endregion

        #region Find

        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                var parts = name.TrimStart('/').Split(new[] { '/' }, 2);
                foreach (var root in EngineLoop.LiveObjects().Where(g => g.transform.parent == null && g.name == parts[0]))
                {
                    var found = parts.Length == 1 ? root.transform : root.transform.Find(parts[1]);
                    if (found != null && found.gameObject.activeInHierarchy)
                    {
                        return found.gameObject;
                    }
                }
                return null;
            }
            return EngineLoop.LiveObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }

        public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);

        public static GameObject FindGameObjectWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();

        /// <summary>
        /// A tag that is not defined gives an empty array in this stub, unlike Unity, which throws
        /// for an undefined tag.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
            => EngineLoop.LiveObjects().Where(g => g.tag == tag && g.activeInHierarchy).ToArray();

        #endregion

        #region Messages

        public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);

        public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);

        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!Deliver(new[] { this }, methodName, value) && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError($"SendMessage {methodName} has no receiver!");
            }
        }

        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            if (!Deliver(Ancestors(false), methodName, value) && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError($"SendMessageUpwards {methodName} has no receiver!");
            }
        }

        static bool Deliver(IEnumerable<GameObject> targets, string methodName, object value)
        {
            bool received = false;
            foreach (var go in targets.ToArray())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                foreach (var c in go.components.OfType<MonoBehaviour>().ToArray())
                {
                    var method = EngineLoop.FindMessage(c.GetType(), methodName, value);
                    if (method == null || c.destroyed)
                    {
                        continue;
                    }
                    received = true;
                    var args = method.GetParameters().Length == 0 ? null : new[] { value };
                    EngineLoop.Call(c, method, args);
                }
            }
            return received;
        }

        #endregion
    }

    /// <summary>Whether a message without a receiver is an error.</summary>
    public enum SendMessageOptions
    {
        RequireReceiver = 0,
        DontRequireReceiver = 1
    }
}
