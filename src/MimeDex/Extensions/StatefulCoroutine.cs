using System.Collections;
using UnityEngine;

namespace MimeDex.Extensions
{
    /// <summary>A coroutine that tells whether it has run to its end.</summary>
    public class StatefulCoroutine
    {
        public bool isComplete;
        public Coroutine coroutine;

        internal IEnumerator Run(IEnumerator routine)
        {
            yield return routine;
            isComplete = true;
        }
    }

    /// <summary>A coroutine that keeps the last value of type T its routine yields.</summary>
    public class Coroutine<T>
    {
        public T Value { get; private set; }
        public Coroutine coroutine;

        internal IEnumerator Run(IEnumerator routine)
        {
            while (routine.MoveNext())
            {
                if (routine.Current is T value)
                {
                    Value = value;
                }
                else
                {
                    yield return routine.Current;
                }
            }
        }
    }

    /// <summary>Starting and stopping coroutines that keep their state or their result.</summary>
    public static class StatefulCoroutineExtensions
    {
        public static StatefulCoroutine StartStatefulCoroutine(this MonoBehaviour owner, IEnumerator routine)
        {
            var state = new StatefulCoroutine();
            state.coroutine = owner.StartCoroutine(state.Run(routine));
            return state;
        }

        public static Coroutine<T> StartCoroutine<T>(this MonoBehaviour owner, IEnumerator routine)
        {
            var typed = new Coroutine<T>();
            typed.coroutine = owner.StartCoroutine(typed.Run(routine));
            return typed;
        }

        /// <summary>Stops the coroutine; with complete it then counts as complete.</summary>
        public static void StopStatefulCoroutine(this MonoBehaviour owner, StatefulCoroutine routine, bool complete = true)
        {
            owner.StopCoroutine(routine.coroutine);
            routine.isComplete = complete;
        }
    }
}
