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

    /// <summary>Starting and stopping coroutines that keep their state.</summary>
    public static class StatefulCoroutineExtensions
    {
        public static StatefulCoroutine StartStatefulCoroutine(this MonoBehaviour owner, IEnumerator routine)
        {
            var state = new StatefulCoroutine();
            state.coroutine = owner.StartCoroutine(state.Run(routine));
            return state;
        }

        /// <summary>Stops the coroutine; with complete it then counts as complete.</summary>
        public static void StopStatefulCoroutine(this MonoBehaviour owner, StatefulCoroutine routine, bool complete = true)
        {
            owner.StopCoroutine(routine.coroutine);
            routine.isComplete = complete;
        }
    }
}
