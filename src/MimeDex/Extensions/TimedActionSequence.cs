/*
 * Start hands the steps to Run as a coroutine on the owner, and Run walks them once in the order
 * given.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

namespace MimeDex.Extensions
{
    /// <summary>Runs mixed steps in order on a behaviour: routines and yield instructions are waited for, callbacks and events called.</summary>
    public static class TimedActionSequence
    {
        public static Coroutine Start(MonoBehaviour owner, params object[] steps)
        {
            return owner.StartCoroutine(Run(steps));
        }

        static IEnumerator Run(object[] steps)
        {
            foreach (var step in steps)
            {
                // Steps of any other kind, null included, match no case and are skipped; delegates
                // are called with no arguments.
                switch (step)
                {
                    case IEnumerator _:
                    case YieldInstruction _:
                        // Yielding a nested routine or instruction makes Unity resume here only
                        // after it finishes.
                        yield return step;
                        break;
                    case UnityEvent unityEvent:
                        unityEvent.Invoke();
                        break;
                    case Delegate callback:
                        callback.DynamicInvoke();
                        break;
                }
            }
        }
    }
}
