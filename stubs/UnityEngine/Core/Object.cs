// Stand-in for UnityEngine.Object (engine, not rebuilt): names, cloning, destruction and the "destroyed equals null" rule.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>Base of every engine object.</summary>
    public partial class Object
    {
        static int nextInstanceId;
        [NonSerialized] readonly int instanceId = ++nextInstanceId;
        string objectName = "";
        [NonSerialized] internal bool destroyed;
        [NonSerialized] internal bool destroyQueued;

        public HideFlags hideFlags { get; set; }

        public virtual string name
        {
            get => objectName;
            set => objectName = value ?? "";
        }

        public int GetInstanceID() => instanceId;

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a), bNull = IsNull(b);
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object o) => !IsNull(o);

        public override bool Equals(object other) => other is Object o ? this == o : other == null && IsNull(this);

        public override int GetHashCode() => instanceId;

        public override string ToString() => $"{name} ({GetType().FullName})";

        #region Destruction

        public static void Destroy(Object obj) => Destroy(obj, 0f);

        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj))
            {
                return;
            }
            EngineLoop.QueueDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj) => DestroyImmediate(obj, false);

        /// <summary>
        /// In this stub allowDestroyingAssets is ignored, so an asset is destroyed like any other
        /// object, unlike Unity, which refuses to destroy an asset unless this is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (IsNull(obj))
            {
                return;
            }
            EngineLoop.DestroyNow(obj);
        }

        /// <summary>Called when the object is destroyed for good; components and game objects unhook themselves here.</summary>
        internal virtual void OnDestroyed()
        {
            destroyed = true;
        }

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null)
            {
                return;
            }
            if (go.transform.parent != null)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            go.SetScene(SceneManagement.SceneManager.dontDestroyOnLoadScene);
        }

        #endregion

        #region Instantiate

        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => Instantiate(original, parent, false);

        public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object
            => (T)Cloner.Instantiate(original, parent, instantiateInWorldSpace, null, null);

        public static Object Instantiate(Object original) => Cloner.Instantiate(original, null, false, null, null);

        #endregion

        #region Find

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType<T>(false);

        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object
            => FindAll(typeof(T), includeInactive).Cast<T>().ToArray();

        public static Object FindObjectOfType(Type type) => FindAll(type, false).FirstOrDefault();

        static IEnumerable<Object> FindAll(Type type, bool includeInactive)
        {
            foreach (var go in EngineLoop.LiveObjects())
            {
                if (!includeInactive && !go.activeInHierarchy)
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    yield return go;
                    continue;
                }
                foreach (var c in go.components.ToArray())
                {
                    if (type.IsInstanceOfType(c) && c)
                    {
                        yield return c;
                    }
                }
            }
        }

        #endregion
    }

    /// <summary>How an object is shown and saved in the editor.</summary>
    [Flags]
    public enum HideFlags
    {
        None = 0,
        HideInHierarchy = 1,
        HideInInspector = 2,
        DontSaveInEditor = 4,
        NotEditable = 8,
        DontSaveInBuild = 16,
        DontUnloadUnusedAsset = 32,
        DontSave = 52,
        HideAndDontSave = 61
    }
}

namespace UnityEngine
{
    /// <summary>Thrown when a destroyed object is used.</summary>
    public class MissingReferenceException : System.Exception
    {
    }
}
