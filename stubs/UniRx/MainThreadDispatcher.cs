// Stand-in for UniRx's MainThreadDispatcher (library, not rebuilt): a hidden persistent object whose Update runs, once a
// frame, the callbacks that wait on frames (frame operators, UniTask waits); made again when EngineLoop.Reset destroyed it.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx
{
    /// <summary>Runs the frame callbacks of UniRx and UniTask in its Update.</summary>
    internal sealed class MainThreadDispatcher : MonoBehaviour
    {
        static MainThreadDispatcher instance;
        readonly List<Func<bool>> ticks = new List<Func<bool>>();

        /// <summary>Calls the function in each frame's Update until it returns false.</summary>
        internal static void EveryFrame(Func<bool> tick)
        {
            if (instance == null)
            {
                var go = new GameObject("MainThreadDispatcher") { hideFlags = HideFlags.HideAndDontSave };
                DontDestroyOnLoad(go);
                instance = go.AddComponent<MainThreadDispatcher>();
            }
            instance.ticks.Add(tick);
        }

        /// <summary>Runs the action in the Update of the frame that comes the given number of frames after this one.</summary>
        internal static IDisposable AfterFrames(int frames, Action action)
        {
            int due = Time.frameCount + frames;
            bool cancelled = false;
            EveryFrame(() =>
            {
                if (!cancelled && Time.frameCount >= due)
                {
                    action();
                    return false;
                }
                return !cancelled;
            });
            return System.Reactive.Disposables.Disposable.Create(() => cancelled = true);
        }

        void Update()
        {
            var current = ticks.ToArray();
            ticks.RemoveRange(0, current.Length);
            var kept = new List<Func<bool>>();
            foreach (var tick in current)
            {
                try
                {
                    if (tick())
                    {
                        kept.Add(tick);
                    }
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            ticks.InsertRange(0, kept);
        }
    }
}
