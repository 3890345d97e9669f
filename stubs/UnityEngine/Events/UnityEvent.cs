// Stand-in for UnityEngine.Events (engine, not rebuilt): UnityAction and UnityEvent with 0-2 arguments; listeners added in code.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    /// <summary>A callback without arguments.</summary>
    public delegate void UnityAction();

    /// <summary>A callback with one argument.</summary>
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>A callback with two arguments.</summary>
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    /// <summary>The listener list shared by the UnityEvents; listeners run in the order they were added.</summary>
    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized] readonly List<Delegate> calls = new List<Delegate>();

        protected void AddCall(Delegate call)
        {
            if (call != null)
            {
                calls.Add(call);
            }
        }

        /// <summary>A copy, so listeners may add or remove listeners while the event runs.</summary>
        protected Delegate[] Calls => calls.ToArray();

        public void RemoveAllListeners() => calls.Clear();
    }

    /// <summary>An event without arguments.</summary>
    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => AddCall(call);

        public void Invoke()
        {
            foreach (UnityAction call in Calls)
            {
                call();
            }
        }
    }

    /// <summary>An event with one argument.</summary>
    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => AddCall(call);

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in Calls)
            {
                call(arg0);
            }
        }
    }

    /// <summary>An event with two arguments.</summary>
    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => AddCall(call);

        public void Invoke(T0 arg0, T1 arg1)
        {
            foreach (UnityAction<T0, T1> call in Calls)
            {
                call(arg0, arg1);
            }
        }
    }
}
