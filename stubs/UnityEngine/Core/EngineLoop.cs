// Stand-in for the Unity player loop (engine, not rebuilt): the host and the tests advance frames with Step, and set input for
// the next frame; the loop calls the components' messages in Unity's order (Awake, OnEnable, Start, FixedUpdate, Update,
// coroutines, LateUpdate, end of frame, destruction, OnDisable, OnDestroy) through reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>The frame loop that the engine runs; Step and the input setters are for the host and the tests.</summary>
    public static partial class EngineLoop
    {
        internal enum Phase
        {
            FixedUpdate,
            Update,
            EndOfFrame
        }

        sealed class InvokeEntry
        {
            public MonoBehaviour target;
            public string method;
            public float time;
            public float repeat;
        }

        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Coroutine> running = new List<Coroutine>();
        static readonly List<(Object obj, float time)> destroyQueue = new List<(Object, float)>();
        static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        static readonly List<Action> endOfFrameActions = new List<Action>();
        static readonly Dictionary<(Type, string, int), MethodInfo> messages = new Dictionary<(Type, string, int), MethodInfo>();
        static float fixedAccumulator;

        /// <summary>Advances one frame of the given length in seconds.</summary>
        public static void Step(float deltaTime)
        {
            Time.Advance(deltaTime);
            Input.NextFrame();
            RunStarts();
            fixedAccumulator += Time.deltaTime;
            while (fixedAccumulator >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                Broadcast("FixedUpdate");
                OnFixedStep();
                RunCoroutines(Phase.FixedUpdate);
            }
            OnInputEvents();
            Broadcast("Update");
            UpdateEngineComponents();
            RunInvokes();
            RunCoroutines(Phase.Update);
            Broadcast("LateUpdate");
            RunCoroutines(Phase.EndOfFrame);
            foreach (var action in endOfFrameActions.ToArray())
            {
                endOfFrameActions.Remove(action);
                action();
            }
            // Queued destructions run only here, after the end-of-frame coroutines and actions.
            // Unity destroys them after the update loop but before rendering, so in Unity an
            // end-of-frame coroutine already finds such an object gone, while here it is still
            // present.
            ProcessDestroyQueue();
        }

        /// <summary>Runs frames of the given length until the condition holds or the time runs out; true when it held.</summary>
        public static bool StepUntil(Func<bool> condition, float maxSeconds = 60f, float deltaTime = 1f / 60f)
        {
            for (float t = 0; t <= maxSeconds; t += deltaTime)
            {
                if (condition())
                {
                    return true;
                }
                Step(deltaTime);
            }
            return condition();
        }

        /// <summary>Runs frames for the given time.</summary>
        public static void StepFor(float seconds, float deltaTime = 1f / 60f)
        {
            for (float t = 0; t < seconds; t += deltaTime)
            {
                Step(deltaTime);
            }
        }

        /// <summary>Destroys every object (with OnDisable and OnDestroy) and starts again from an empty scene, input and time.</summary>
        public static void Reset()
        {
            foreach (var go in objects.Where(g => g.transform != null && g.transform.parent == null).ToArray())
            {
                DestroyNow(go);
            }
            objects.Clear();
            running.Clear();
            destroyQueue.Clear();
            invokes.Clear();
            endOfFrameActions.Clear();
            fixedAccumulator = 0;
            Time.ResetClock();
            Input.ResetState();
            SceneManager.ResetScenes();
        }

        static partial void OnFixedStep();

        static partial void OnInputEvents();

        /// <summary>Runs an action once, at the end of this frame.</summary>
        internal static void AtEndOfFrame(Action action) => endOfFrameActions.Add(action);

        #region Objects

        internal static void Register(GameObject go) => objects.Add(go);

        internal static IEnumerable<GameObject> LiveObjects() => objects.Where(g => !g.destroyed).ToArray();

        internal static IEnumerable<MonoBehaviour> LiveBehaviours()
        {
            foreach (var go in objects.ToArray())
            {
                if (go.destroyed || !go.activeInHierarchy)
                {
                    continue;
                }
                foreach (var c in go.components.ToArray())
                {
                    if (c is MonoBehaviour mb && !mb.destroyed && mb.awakened)
                    {
                        yield return mb;
                    }
                }
            }
        }

        static void Broadcast(string message)
        {
            foreach (var mb in LiveBehaviours())
            {
                if (!mb.enabled || !mb.started || mb.destroyed || !mb.gameObject.activeInHierarchy)
                {
                    continue;
                }
                var method = FindMessage(mb.GetType(), message, null);
                if (method != null)
                {
                    Call(mb, method, null);
                }
            }
        }

        /// <summary>Engine components (animators, audio and video players) advance their time after the scripts' Update.</summary>
        static void UpdateEngineComponents()
        {
            foreach (var go in objects.ToArray())
            {
                if (go.destroyed || !go.activeInHierarchy)
                {
                    continue;
                }
                foreach (var c in go.components.ToArray())
                {
                    if (c is Behaviour b && !(c is MonoBehaviour) && b.enabled && b.awakened && !b.destroyed)
                    {
                        b.EngineUpdate();
                    }
                }
            }
        }

        static void RunStarts()
        {
            bool any = true;
            while (any)
            {
                any = false;
                foreach (var mb in LiveBehaviours())
                {
                    if (mb.started || !mb.enabled || !mb.gameObject.activeInHierarchy)
                    {
                        continue;
                    }
                    mb.started = true;
                    any = true;
                    var method = FindMessage(mb.GetType(), "Start", null);
                    if (method == null)
                    {
                        continue;
                    }
                    var result = Call(mb, method, null);
                    if (result is IEnumerator routine)
                    {
                        mb.StartCoroutine(routine);
                    }
                }
            }
        }

        /// <summary>Awake and OnEnable of a component on an active object.</summary>
        internal static void Awaken(Component c)
        {
            if (!c.awakened)
            {
                c.awakened = true;
                if (c is MonoBehaviour)
                {
                    CallMessage(c, "Awake");
                }
                else
                {
                    c.OnEngineAwake();
                }
            }
            if (c is Behaviour b && b.enabled && !b.enableCalled && !b.destroyed && b.gameObject.activeInHierarchy)
            {
                Enable(b);
            }
        }

        internal static void Enable(Behaviour b)
        {
            b.enableCalled = true;
            if (b is MonoBehaviour)
            {
                CallMessage(b, "OnEnable");
            }
            else
            {
                b.OnEngineEnable();
            }
        }

        internal static void Disable(Behaviour b)
        {
            if (!b.enableCalled)
            {
                return;
            }
            b.enableCalled = false;
            if (b is MonoBehaviour)
            {
                CallMessage(b, "OnDisable");
            }
            else
            {
                b.OnEngineDisable();
            }
        }

        /// <summary>Awake/OnEnable for every component that became active under this object.</summary>
        internal static void Activate(GameObject root)
        {
            foreach (var go in root.Hierarchy(false).ToArray())
            {
                foreach (var c in go.components.ToArray())
                {
                    if (!c.destroyed && go.activeInHierarchy)
                    {
                        Awaken(c);
                    }
                }
            }
        }

        /// <summary>OnDisable for every enabled component under an object that became inactive; their coroutines stop.</summary>
        internal static void Deactivate(GameObject root)
        {
            foreach (var go in root.Hierarchy(true).ToArray())
            {
                foreach (var c in go.components.ToArray())
                {
                    if (c is MonoBehaviour mb)
                    {
                        mb.StopAllCoroutines();
                    }
                    if (c is Behaviour b)
                    {
                        Disable(b);
                    }
                }
            }
        }

        #endregion

        #region Destruction

        internal static void QueueDestroy(Object obj, float delay)
        {
            if (obj.destroyQueued)
            {
                return;
            }
            if (delay <= 0)
            {
                obj.destroyQueued = true;
            }
            destroyQueue.Add((obj, Time.time + delay));
        }

        static void ProcessDestroyQueue()
        {
            var due = destroyQueue.Where(d => d.time <= Time.time).ToList();
            foreach (var d in due)
            {
                destroyQueue.Remove(d);
            }
            foreach (var d in due)
            {
                DestroyNow(d.obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
            {
                return;
            }
            switch (obj)
            {
                case GameObject go:
                    DestroyGameObject(go);
                    break;
                // Destroying a Transform takes its whole GameObject down in this stub; Unity
                // refuses to destroy a Transform component and logs an error instead.
                case Transform t:
                    DestroyGameObject(t.gameObject);
                    break;
                case Component c:
                    DestroyComponent(c);
                    break;
                default:
                    obj.OnDestroyed();
                    break;
            }
        }

        static void DestroyGameObject(GameObject root)
        {
            var all = root.Hierarchy(true).ToList();
            foreach (var go in all)
            {
                if (go.activeInHierarchy)
                {
                    foreach (var c in go.components.OfType<Behaviour>().ToArray())
                    {
                        Disable(c);
                    }
                }
            }
            foreach (var go in all)
            {
                foreach (var c in go.components.ToArray())
                {
                    if (c is MonoBehaviour mb)
                    {
                        mb.StopAllCoroutines();
                        if (mb.awakened)
                        {
                            CallMessage(mb, "OnDestroy");
                        }
                    }
                    else if (c.awakened)
                    {
                        c.OnEngineDestroy();
                    }
                }
            }
            root.transform.DetachFromParent();
            foreach (var go in all)
            {
                invokes.RemoveAll(i => i.target.gameObject == go);
                foreach (var c in go.components.ToArray())
                {
                    c.destroyed = true;
                }
                go.OnDestroyed();
                objects.Remove(go);
            }
        }

        static void DestroyComponent(Component c)
        {
            if (c is Behaviour b && c.gameObject.activeInHierarchy)
            {
                Disable(b);
            }
            if (c is MonoBehaviour mb)
            {
                mb.StopAllCoroutines();
                invokes.RemoveAll(i => i.target == mb);
                if (mb.awakened)
                {
                    CallMessage(mb, "OnDestroy");
                }
            }
            else if (c.awakened)
            {
                c.OnEngineDestroy();
            }
            c.OnDestroyed();
        }

        #endregion

        #region Coroutines and Invoke

        internal static void StartRoutine(Coroutine co)
        {
            running.Add(co);
            co.Step();
        }

        static void RunCoroutines(Phase phase)
        {
            foreach (var co in running.ToArray())
            {
                if (co.Done || co.owner.destroyed)
                {
                    running.Remove(co);
                    continue;
                }
                if (co.IsReady(phase))
                {
                    co.Step();
                }
            }
            running.RemoveAll(c => c.Done);
        }

        internal static void AddInvoke(MonoBehaviour target, string method, float time, float repeat)
        {
            invokes.Add(new InvokeEntry { target = target, method = method, time = Time.time + time, repeat = repeat });
        }

        internal static void CancelInvokes(MonoBehaviour target, string method)
        {
            invokes.RemoveAll(i => i.target == target && (method == null || i.method == method));
        }

        static void RunInvokes()
        {
            foreach (var entry in invokes.ToArray())
            {
                if (entry.time > Time.time || !invokes.Contains(entry))
                {
                    continue;
                }
                if (entry.repeat > 0)
                {
                    entry.time += entry.repeat;
                }
                else
                {
                    invokes.Remove(entry);
                }
                if (entry.target && entry.target.gameObject.activeInHierarchy)
                {
                    CallMessage(entry.target, entry.method);
                }
            }
        }

        #endregion

        #region Messages

        /// <summary>Finds an instance method of the given name (any access) taking nothing, or one argument the value fits.</summary>
        internal static MethodInfo FindMessage(Type type, string name, object value)
        {
            int arity = value == null ? 0 : 1;
            var key = (type, name, arity);
            if (messages.TryGetValue(key, out var cached))
            {
                return cached;
            }
            MethodInfo found = null;
            for (var t = type; t != null && found == null; t = t.BaseType)
            {
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition)
                    {
                        continue;
                    }
                    var ps = m.GetParameters();
                    if (ps.Length == 0 || (ps.Length == 1 && (value == null || ps[0].ParameterType.IsInstanceOfType(value))))
                    {
                        if (found == null || ps.Length == arity)
                        {
                            found = m;
                        }
                    }
                }
            }
            messages[key] = found;
            return found;
        }

        internal static void CallMessage(Component c, string name)
        {
            var method = FindMessage(c.GetType(), name, null);
            if (method != null)
            {
                Call(c, method, method.GetParameters().Length == 0 ? null : new object[] { null });
            }
        }

        /// <summary>Calls a script method as the engine does: an exception is logged and the frame goes on.</summary>
        internal static object Call(object target, MethodInfo method, object[] args)
        {
            try
            {
                return method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }

        #endregion
    }

    public partial class Component
    {
        /// <summary>Engine components (not scripts) hook their own start and end here.</summary>
        internal virtual void OnEngineAwake()
        {
        }

        internal virtual void OnEngineEnable()
        {
        }

        internal virtual void OnEngineDisable()
        {
        }

        internal virtual void OnEngineDestroy()
        {
        }

        /// <summary>Called each frame, after Update, on enabled engine behaviours.</summary>
        internal virtual void EngineUpdate()
        {
        }
    }
}
