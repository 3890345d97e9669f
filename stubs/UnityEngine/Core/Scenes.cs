// Stand-in for UnityEngine.SceneManagement (engine, not rebuilt): scenes are not written, so a loaded scene starts empty; a
// load destroys what is not kept across loads and raises the scene events.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    /// <summary>A loaded scene.</summary>
    public struct Scene : IEquatable<Scene>
    {
        internal Scene(string name, int handle)
        {
            this.name = name;
            this.handle = handle;
        }

        public string name { get; }

        public int handle { get; }

        public GameObject[] GetRootGameObjects()
        {
            var self = this;
            return EngineLoop.LiveObjects().Where(g => g.transform.parent == null && g.scene == self).ToArray();
        }

        public bool Equals(Scene other) => handle == other.handle;

        public override bool Equals(object obj) => obj is Scene s && Equals(s);

        public override int GetHashCode() => handle;

        public static bool operator ==(Scene a, Scene b) => a.handle == b.handle;

        public static bool operator !=(Scene a, Scene b) => a.handle != b.handle;
    }

    /// <summary>Whether a load replaces the loaded scenes or adds to them.</summary>
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    /// <summary>Loads scenes by name and raises the scene events.</summary>
    public static class SceneManager
    {
        /// <summary>The name of the scene the engine starts in (the boot scene).</summary>
        public const string BootSceneName = "Init";

        static int nextHandle;
        static Scene active;
        static readonly List<Scene> loaded = new List<Scene>();

        internal static Scene dontDestroyOnLoadScene { get; private set; }

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static event Action<Scene> sceneUnloaded;

        public static event Action<Scene, Scene> activeSceneChanged;

        static SceneManager()
        {
            ResetScenes();
        }

        internal static void ResetScenes()
        {
            loaded.Clear();
            dontDestroyOnLoadScene = new Scene("DontDestroyOnLoad", ++nextHandle);
            active = new Scene(BootSceneName, ++nextHandle);
            loaded.Add(active);
        }

        public static Scene GetActiveScene() => active;

        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            EngineLoop.AtEndOfFrame(() => Load(sceneName, mode));
        }

        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            // Progress is 0.9 from the start, where Unity climbs to it while loading.
            var op = new AsyncOperation { progress = 0.9f };
            EngineLoop.AtEndOfFrame(() => Continue(op, sceneName, mode));
            return op;
        }

        static void Continue(AsyncOperation op, string sceneName, LoadSceneMode mode)
        {
            if (!op.allowSceneActivation)
            {
                EngineLoop.AtEndOfFrame(() => Continue(op, sceneName, mode));
                return;
            }
            Load(sceneName, mode);
            op.Complete();
        }

        static void Load(string sceneName, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (var scene in loaded.ToArray())
                {
                    foreach (var root in scene.GetRootGameObjects())
                    {
                        EngineLoop.DestroyNow(root);
                    }
                    loaded.Remove(scene);
                    sceneUnloaded?.Invoke(scene);
                }
            }
            // Any name loads here, as an empty scene; Unity logs an error for a scene not in the
            // build settings.
            var next = new Scene(sceneName, ++nextHandle);
            loaded.Add(next);
            if (mode == LoadSceneMode.Single)
            {
                var old = active;
                active = next;
                activeSceneChanged?.Invoke(old, next);
            }
            Debug.Log($"Scene loaded: {sceneName}");
            sceneLoaded?.Invoke(next, mode);
        }
    }
}
