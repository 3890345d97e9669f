/*
 * Preloads a set of addressable prefabs a few seconds after the component is enabled. When an
 * event calls LoadAndRunAddressable, it creates an instance of the named prefab and runs that
 * instance's IAddressableCallable.Execute coroutine with the flow's parameters. The instance is a
 * clone of the preloaded prefab when one is ready, otherwise it comes straight from
 * Addressables.InstantiateAsync. The preload coroutine and callers share loadedReferences, where a
 * null value means a load is still in flight and callers wait on it. Instances not marked
 * DestroyOnFinish stay registered until FreeAddressable stops them, and disabling the component
 * stops preloading and releases preloaded assets.
 */
using MimeDex.EventSystem;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace Game.Utilities
{
    [System.Serializable]
    public class AddressableFlow
    {
        public AssetReference Reference;
        public BindingDictionary Params;
        public bool DestroyOnFinish;
    }

    [System.Serializable]
    public class AddressableDictionary : Unity.CustomSerialization.SerializableDictionary<string, AddressableFlow>
    {
    }

    public class AddressableCallable : MonoBehaviour, IEventCallable
    {
        /// <summary>
        /// Instances kept alive after Execute, by name, so FreeAddressable can find them; only
        /// flows with DestroyOnFinish false land here.
        /// </summary>
        private readonly Dictionary<string, GameObject> activeReferences = new Dictionary<string, GameObject>();
        /// <summary>
        /// Preloaded prefab per name: a null value marks a load in progress, and a missing key
        /// means the name was not preloaded or its load failed.
        /// </summary>
        private readonly Dictionary<string, GameObject> loadedReferences = new Dictionary<string, GameObject>();
        private readonly Dictionary<string, Coroutine> activeCoroutines = new Dictionary<string, Coroutine>();
        private const float PRELOAD_DELAY = 5f;

        [SerializeField]
        protected AddressableDictionary References;

        private Coroutine loadingCoroutine = null;
        /// <summary>
        /// Names whose instance came from InstantiateAsync; the preload loop skips them.
        /// </summary>
        private List<string> loadedManually = new List<string>();

        private void OnEnable()
        {
            loadingCoroutine = StartCoroutine(InitAddressables());
        }

        private void OnDisable()
        {
            if (loadingCoroutine != null)
            {
                StopCoroutine(loadingCoroutine);
            }

            UnloadAddressables();
        }

        public IEnumerator InitAddressables()
        {
            // With no entries there is nothing to preload, so the delay is skipped as well.
            if (References.Count == 0) yield break;

            yield return new WaitForSeconds(PRELOAD_DELAY);

            if (!gameObject.activeInHierarchy) yield break;

            yield return Addressables.InitializeAsync();

            foreach (var addressable in References)
            {
                if (loadedManually.Contains(addressable.Key)) continue;

                // The null placeholder tells LoadAndRunAddressable to wait for this load instead
                // of starting its own.
                loadedReferences[addressable.Key] = null;
                AddressableFlow flow = addressable.Value;
                var operation = flow.Reference.LoadAssetAsync<GameObject>();

                // We need to wait for the result, since sometimes the Task is finished before the IsDone is set to true
                while (!operation.Task.IsCompleted)
                {
                    yield return null;
                }

                if (operation.Status == AsyncOperationStatus.Succeeded)
                {
                    loadedReferences[addressable.Key] = operation.Result;
                }
                else
                {
                    // Dropping the key on failure ends any caller's wait, and that caller then
                    // falls back to InstantiateAsync.
                    loadedReferences.Remove(addressable.Key);
                }
            }
        }

        /// <summary>
        /// Releases each preloaded asset through its AssetReference and forgets it; names never
        /// preloaded are skipped, so a second call releases nothing.
        /// </summary>
        public void UnloadAddressables()
        {
            if (References.Count == 0) return;

            foreach (var addressable in References)
            {
                if (!loadedReferences.ContainsKey(addressable.Key)) continue;

                loadedReferences.Remove(addressable.Key);
                addressable.Value.Reference.ReleaseAsset();
            }
        }

        [EventCallable()]
        public IEnumerator LoadAndRunAddressable(string addressableName)
        {
            if (!References.ContainsKey(addressableName))
            {
                throw new System.Exception("No such addressable {0}".FormatWith(addressableName));
            }

            AddressableFlow addressable = References[addressableName];
            GameObject go;

            if (loadedReferences.ContainsKey(addressableName) && loadedReferences[addressableName] == null)
            {
                // Preload is still running; waits until the asset lands in the dictionary or the key is dropped.
                yield return new WaitUntil(() => !loadedReferences.ContainsKey(addressableName) || loadedReferences[addressableName] != null);
            }

            // Not preloaded: load and instantiate in one step, and mark the name so a later
            // preload pass skips it.
            if (!loadedReferences.ContainsKey(addressableName))
            {
                loadedManually.Add(addressableName);

                PerformanceLogger.StartLogger("AddressableCallable", addressableName);

                yield return Addressables.InitializeAsync();
                // Parent null and instantiateInWorldSpace false create the instance at the scene
                // root.
                var operation = addressable.Reference.InstantiateAsync(null, false);
                yield return operation.Task.AsIEnumerator();
                go = operation.Result;

                PerformanceLogger.EndLogger("AddressableCallable", addressableName);
            }
            else
            {
                go = loadedReferences[addressableName];
                go = Instantiate(go);
            }

            // The instance's root must carry an IAddressableCallable component; its Execute
            // receives this flow's Params.
            Coroutine coroutine = StartCoroutine(go.GetComponent<IAddressableCallable>().Execute(addressable.Params));
            // Registered before waiting so that FreeAddressable can stop the run while Execute is
            // still going.
            if (!addressable.DestroyOnFinish)
            {
                activeReferences[addressableName] = go;
                activeCoroutines[addressableName] = coroutine;
            }

            yield return coroutine;
            if (addressable.DestroyOnFinish)
            {
                // ReleaseInstance handles an InstantiateAsync instance; Destroy covers a clone
                // made with Instantiate, which ReleaseInstance does not remove.
                Addressables.ReleaseInstance(go);
                if (go != null)
                {
                    Destroy(go);
                }
            }
        }

        [EventCallable()]
        public IEnumerator FreeAddressable(string addressableName)
        {
            if (!activeReferences.ContainsKey(addressableName))
            {
                Debug.LogWarningFormat("No such addressable active \"{0}\"", addressableName);
                yield break;
            }

            GameObject go = activeReferences[addressableName];
            Coroutine coroutine = activeCoroutines[addressableName];

            activeReferences.Remove(addressableName);
            activeCoroutines.Remove(addressableName);

            // Stop Execute first, then remove the instance; an object that ReleaseInstance does
            // not recognise, such as an Instantiate clone, is destroyed instead.
            StopCoroutine(coroutine);
            if (!Addressables.ReleaseInstance(go))
            {
                Destroy(go);
            }
        }
    }

    public static class TaskExtensions
    {
        /// <summary>
        /// Turns a Task into coroutine steps: yields once per frame until the task completes, then
        /// rethrows its AggregateException if it faulted; a cancelled task ends without error.
        /// </summary>
        public static IEnumerator AsIEnumerator(this Task task)
        {
            while (!task.IsCompleted)
            {
                yield return null;
            }

            if (task.IsFaulted)
            {
                throw task.Exception;
            }
        }
    }
}
