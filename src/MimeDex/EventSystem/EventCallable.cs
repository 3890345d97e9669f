using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace MimeDex.EventSystem
{
    /// <summary>Marks a component whose [EventCallable] methods scripts and sequences call by name.</summary>
    public interface IEventCallable
    {
    }

    /// <summary>
    /// Marks a method scripts may call by name: IEnumerator M(), IEnumerator M(string argument) or IEnumerator M(GameObject
    /// subject), whose argument names a binding of the script. The options list the
    /// argument values the inspector offers, or a static method of a provider type returns them.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class EventCallableAttribute : Attribute
    {
        public readonly string[] Options;
        public readonly Type Provider;
        public readonly string ProviderMethod;

        public EventCallableAttribute(params string[] options)
        {
            Options = options;
        }

        public EventCallableAttribute(Type provider, string staticMethodName)
        {
            Provider = provider;
            ProviderMethod = staticMethodName;
        }
    }

    /// <summary>Runs an [EventCallable] method of a game object's components by name.</summary>
    public static class EventCallableInvoker
    {
        /// <summary>
        /// The routine of the named method on the first component of target that has it, given the argument when it takes one;
        /// null (and an error logged) when no component has it. anyMethod also takes methods without [EventCallable] (an inspector call).
        /// A method that takes a game object is given the one binding names for the argument.
        /// </summary>
        public static IEnumerator Call(GameObject target, string method, string argument, bool anyMethod = false, Func<string, GameObject> binding = null)
        {
            foreach (var component in target.GetComponents<MonoBehaviour>())
            {
                for (var type = component.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
                {
                    var found = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == method && (anyMethod || m.IsDefined(typeof(EventCallableAttribute), true)));
                    if (found != null)
                    {
                        var parameter = found.GetParameters().FirstOrDefault();
                        var args = parameter == null ? null : new object[] { parameter.ParameterType == typeof(GameObject) ? binding?.Invoke(argument) : argument };
                        return (IEnumerator)found.Invoke(component, args);
                    }
                }
            }
            Debug.LogErrorFormat("No event callable {0} on {1}", method, target.name);
            return null;
        }
    }
}
