// Stand-in for UnityEngine.Events (engine, not rebuilt): UnityAction and UnityEvent with 0-4 arguments; listeners added in code.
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

    /// <summary>A callback with three arguments.</summary>
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    /// <summary>A callback with four arguments.</summary>
    public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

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

        protected void RemoveCall(Delegate call) => calls.RemoveAll(c => c.Equals(call));

        /// <summary>A copy, so listeners may add or remove listeners while the event runs.</summary>
        protected Delegate[] Calls => calls.ToArray();

        public void RemoveAllListeners() => calls.Clear();
    }

    /// <summary>An event without arguments.</summary>
    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => AddCall(call);

        public void RemoveListener(UnityAction call) => RemoveCall(call);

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

        public void RemoveListener(UnityAction<T0> call) => RemoveCall(call);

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

        public void RemoveListener(UnityAction<T0, T1> call) => RemoveCall(call);

        public void Invoke(T0 arg0, T1 arg1)
        {
            foreach (UnityAction<T0, T1> call in Calls)
            {
                call(arg0, arg1);
            }
        }
    }

    /// <summary>An event with three arguments.</summary>
    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> call) => AddCall(call);

        public void RemoveListener(UnityAction<T0, T1, T2> call) => RemoveCall(call);

        public void Invoke(T0 arg0, T1 arg1, T2 arg2)
        {
            foreach (UnityAction<T0, T1, T2> call in Calls)
            {
                call(arg0, arg1, arg2);
            }
        }
    }

    /// <summary>An event with four arguments.</summary>
    [Serializable]
    public class UnityEvent<T0, T1, T2, T3> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2, T3> call) => AddCall(call);

        public void RemoveListener(UnityAction<T0, T1, T2, T3> call) => RemoveCall(call);

        public void Invoke(T0 arg0, T1 arg1, T2 arg2, T3 arg3)
        {
            foreach (UnityAction<T0, T1, T2, T3> call in Calls)
            {
                call(arg0, arg1, arg2, arg3);
            }
        }
    }
}
