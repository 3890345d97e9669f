// Stand-in for Unity's Addressables (an asset loading library, not rebuilt): assets by key come from an AssetReference made
// with that key, else through the Resources stand-in; loads complete on the next frame and instances use Object.Instantiate.
using System;
using System.Collections.Generic;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.AddressableAssets
{
    /// <summary>Loads and instantiates assets by key.</summary>
    public static class Addressables
    {
        static readonly Dictionary<string, Object> keyed = new Dictionary<string, Object>();
        static readonly HashSet<GameObject> instances = new HashSet<GameObject>();
        static ResourceOperation<object> initialization;

        /// <summary>Completes on the next frame the first time, at once afterwards; its result is the assets' folder.</summary>
        public static AsyncOperationHandle InitializeAsync()
        {
            if (initialization == null || !initialization.IsDone)
            {
                initialization = Begin<object>(null, () => Resources.Folder);
            }
            return new AsyncOperationHandle(initialization);
        }

        public static AsyncOperationHandle<TObject> LoadAssetAsync<TObject>(object key)
            => new AsyncOperationHandle<TObject>(Begin(key, () => Find(key, typeof(TObject)) is TObject asset ? asset : default));

        public static AsyncOperationHandle<GameObject> InstantiateAsync(object key, Transform parent = null, bool instantiateInWorldSpace = false)
            => Instantiate(key, prefab => Object.Instantiate(prefab, parent, instantiateInWorldSpace));

        /// <summary>Destroys an instance made by InstantiateAsync; false for any other object.</summary>
        public static bool ReleaseInstance(GameObject instance)
        {
            if (instance == null || !instances.Remove(instance))
            {
                return false;
            }
            Object.Destroy(instance);
            return true;
        }

        internal static void Register(string key, Object asset) => keyed[key] = asset;

        static AsyncOperationHandle<GameObject> Instantiate(object key, Func<GameObject, GameObject> make)
        {
            return new AsyncOperationHandle<GameObject>(Begin(key, () =>
            {
                var prefab = Find(key, typeof(GameObject)) as GameObject;
                if (prefab == null)
                {
                    return null;
                }
                var instance = make(prefab);
                instances.Add(instance);
                return instance;
            }));
        }

        static ResourceOperation<T> Begin<T>(object key, Func<T> work)
        {
            var op = new ResourceOperation<T>(work) { key = key };
            op.Start();
            return op;
        }

        static Object Find(object key, Type type)
        {
            if (key is AssetReference reference)
            {
                return reference.editorAsset != null ? reference.editorAsset : Find(reference.RuntimeKey, type);
            }
            var name = key as string;
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            return keyed.TryGetValue(name, out var asset) && asset != null ? asset : Resources.Load(name, type);
        }
    }

    /// <summary>A serialized reference to an addressable asset.</summary>
    [Serializable]
    public class AssetReference
    {
        [SerializeField] string m_AssetGUID = "";
        [SerializeField] Object m_EditorAsset;
        [NonSerialized] AsyncOperationHandle handle;

        public AssetReference()
        {
        }

        public AssetReference(string guid)
        {
            m_AssetGUID = guid;
        }

        /// <summary>
        /// The stand-in's: a reference to the given object (what the inspector would set), under the given key or a new one. A game
        /// object built inactive (so none of it woke) becomes the prefab asset: out of the world, instantiated active.
        /// </summary>
        public AssetReference(Object asset, string key = null) : this(key ?? Guid.NewGuid().ToString("N"))
        {
            if (asset is GameObject prefab && !prefab.activeSelf)
            {
                prefab.isAsset = true;
                prefab.SetActiveRaw(true);
            }
            m_EditorAsset = asset;
            Addressables.Register(m_AssetGUID, asset);
        }

        public virtual object RuntimeKey => m_AssetGUID;

        /// <summary>The object the reference stands for (set by the inspector, here by the constructor).</summary>
        public Object editorAsset => m_EditorAsset;

        public bool IsValid() => handle.IsValid();

        /// <summary>Loads the asset; a reference already loaded gives its current handle.</summary>
        public virtual AsyncOperationHandle<TObject> LoadAssetAsync<TObject>()
        {
            if (IsValid() && handle.op is ResourceOperation<TObject> loaded)
            {
                return new AsyncOperationHandle<TObject>(loaded);
            }
            var result = Addressables.LoadAssetAsync<TObject>(this);
            handle = result;
            return result;
        }

        /// <summary>Lets go of the loaded asset; the next load starts over.</summary>
        public virtual void ReleaseAsset() => handle = default;

        public virtual AsyncOperationHandle<GameObject> InstantiateAsync(Transform parent = null, bool instantiateInWorldSpace = false)
            => Addressables.InstantiateAsync(this, parent, instantiateInWorldSpace);

        public override string ToString() => "[" + m_AssetGUID + "]";
    }
}
