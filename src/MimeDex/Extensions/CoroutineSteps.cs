/*
 * Each step's ParameterValue becomes the argument array. Invoke then uses reflection to find a
 * target and a method that match the step's name and argument count, and calls it. Any IEnumerator
 * the method returns is yielded, so the outer coroutine waits on it before moving to the next
 * step.
 */
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace MimeDex.Extensions
{
    /// <summary>An inspector list of method calls run in order as a coroutine; a method that returns a routine is waited for.</summary>
    [Serializable]
    public class CoroutineSteps
    {
        /// <summary>The kind of argument a step passes.</summary>
        public enum ParamType
        {
            None,
            String,
            Int,
            Float,
            Bool
        }

        /// <summary>A step's argument.</summary>
        [Serializable]
        public class ParameterValue
        {
            public ParamType Type;
            public string StringValue;
            public int IntValue;
            public float FloatValue;
            public bool BoolValue;

            /// <summary>
            /// Gives zero or one argument; None and any unlisted kind give an empty array, so only
            /// parameterless methods match.
            /// </summary>
            public object[] Arguments()
            {
                switch (Type)
                {
                    case ParamType.String:
                        return new object[] { StringValue };
                    case ParamType.Int:
                        return new object[] { IntValue };
                    case ParamType.Float:
                        return new object[] { FloatValue };
                    case ParamType.Bool:
                        return new object[] { BoolValue };
                    default:
                        return new object[0];
                }
            }
        }

        /// <summary>A method of a component (or of the first of the object's components that has it).</summary>
        [Serializable]
        public class Step
        {
            public GameObject Object;
            public Component Component;
            public string MethodName;
            public ParameterValue Parameter = new ParameterValue();
        }

        public Step[] Steps = new Step[0];

        public IEnumerator Invoke()
        {
            foreach (var step in Steps)
            {
                // A step with no ParameterValue passes no arguments.
                var args = step.Parameter?.Arguments() ?? new object[0];
                // An explicit Component is the only target; otherwise every component on Object is
                // tried, in GetComponents order.
                var targets = step.Component != null ? new[] { step.Component } : step.Object.GetComponents<Component>();
                foreach (var target in targets)
                {
                    // Only the parameter count is compared, not the types, so among several
                    // one-parameter overloads the first one GetMethods returns is taken.
                    var method = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                        .FirstOrDefault(m => m.Name == step.MethodName && m.GetParameters().Length == args.Length);
                    if (method != null)
                    {
                        if (method.Invoke(target, args) is IEnumerator routine)
                        {
                            yield return routine;
                        }
                        // The first target that has the method ends the step, whether or not it
                        // returned a routine; if no target has it, the step does nothing.
                        break;
                    }
                }
            }
        }
    }
}
