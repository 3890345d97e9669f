using UnityEngine;

namespace MimeDex.Extensions
{
    /// <summary>A component with one live instance for the whole game: found or created on first use, kept across scene loads.</summary>
    public class Global<T> : MonoBehaviour where T : MonoBehaviour
    {
        static T instance;

        public static bool IsAwake => instance != null;

        public static T Instance => GlobalLookup.Find(ref instance, false);

        public virtual void Awake()
        {
            instance = this as T;
            DontDestroyOnLoad(gameObject);
        }
    }

    /// <summary>
    /// A component with one live instance for the whole game, made from the Resources prefab named by its [Prefab] attribute when
    /// there is one. Subclasses keep their own Awake, so the instance is registered here when it is found or made.
    /// </summary>
    public class GlobalBehaviour<T> : MonoBehaviour where T : MonoBehaviour
    {
        static T instance;

        public static bool IsAwake => instance != null;

        public static T Instance => GlobalLookup.Find(ref instance, true);
    }

    /// <summary>The lookup of Global and GlobalBehaviour: the live instance, else one in the scene, else a new one kept across loads.</summary>
    static class GlobalLookup
    {
        /// <summary>A new instance comes from the Resources prefab named by T's [Prefab] attribute when fromPrefab and there is one.</summary>
        internal static T Find<T>(ref T instance, bool fromPrefab) where T : MonoBehaviour
        {
            if (instance == null)
            {
                instance = Object.FindObjectOfType<T>();
            }
            if (instance == null)
            {
                var attribute = fromPrefab ? (PrefabAttribute)System.Attribute.GetCustomAttribute(typeof(T), typeof(PrefabAttribute)) : null;
                var prefab = attribute == null ? null : Resources.Load<GameObject>(attribute.Name ?? typeof(T).Name);
                var go = prefab != null ? Object.Instantiate(prefab) : new GameObject(typeof(T).Name);
                Object.DontDestroyOnLoad(go);
                instance = go.GetComponent<T>();
                if (instance == null)
                {
                    instance = go.AddComponent<T>();
                }
            }
            return instance;
        }
    }

    /// <summary>A component with one instance in the current scene; Instance is null when the scene has none.</summary>
    public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        static T instance;

        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<T>();
                }
                return instance;
            }
        }

        protected virtual void Awake()
        {
            instance = this as T;
        }
    }

    /// <summary>A scene singleton that is kept across scene loads once awake.</summary>
    public class PersistentSingleton<T> : Singleton<T> where T : MonoBehaviour
    {
        protected override void Awake()
        {
            base.Awake();
            DontDestroyOnLoad(gameObject);
        }
    }
}
