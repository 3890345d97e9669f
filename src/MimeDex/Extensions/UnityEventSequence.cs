using System;
using System.Collections;
using MimeDex.EventSystem;
using UnityEngine;
using UnityEngine.Events;

namespace MimeDex.Extensions
{
    /// <summary>An inspector list of steps run in order as a coroutine: each waits its delay, raises its event, then calls a method of its target by name and waits for it when it is a routine.</summary>
    [Serializable]
    public class UnityEventSequence
    {
        /// <summary>One step of the sequence; every part is optional.</summary>
        [Serializable]
        public class Step
        {
            public float Delay;
            public UnityEvent Event = new UnityEvent();
            public GameObject Target;
            public string Method;
            public string Argument;
        }

        public Step[] Steps = new Step[0];

        public IEnumerator Invoke()
        {
            foreach (var step in Steps)
            {
                if (step.Delay > 0)
                {
                    yield return new WaitForSeconds(step.Delay);
                }
                step.Event?.Invoke();
                if (step.Target != null && !string.IsNullOrEmpty(step.Method))
                {
                    var routine = EventCallableInvoker.Call(step.Target, step.Method, step.Argument, true);
                    if (routine != null)
                    {
                        yield return routine;
                    }
                }
            }
        }
    }
}
