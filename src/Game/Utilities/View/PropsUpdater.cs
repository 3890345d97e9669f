/*
 * A hidden MonoBehaviour that survives scene loads and relays Unity's per-frame Update to the
 * static OnUpdate event, which PropsData uses for every-frame computed props. Current creates its
 * host object lazily on first access. EnsureLoaded touches Current so the object exists and is
 * enabled. On quit the cached instance is cleared, so a later access builds a new one.
 */
using MimeDex.Extensions;
using UnityEngine;

namespace Game.Utilities.View
{
    public class PropsUpdater : MonoBehaviour
    {
        private static PropsUpdater _current;
        public static PropsUpdater Current
        {
            get
            {
                if (_current == null)
                {
                    // HideAndDontSave keeps the object out of the hierarchy and out of saved
                    // scenes.
                    _current = new GameObject("PropsUpdater") { hideFlags = HideFlags.HideAndDontSave }.AddComponent<PropsUpdater>();
                }

                return _current;
            }
        }

        public static void EnsureLoaded()
        {
            Current.enabled = true;
        }

        public delegate void OnUpdateDelegate();
        /// <summary>
        /// A static event, so its subscribers stay attached no matter which instance is current.
        /// </summary>
        public static event OnUpdateDelegate OnUpdate;

        private void Awake()
        {
            DontDestroyOnLoad(gameObject);
        }

        private void Update()
        {
            OnUpdate?.Invoke();
        }

        public virtual void OnApplicationQuit()
        {
            _current = null;
        }
    }
}
