/*
 * A base class for views. ViewComponentRef gives it a PropsData to read through GetProp, and
 * Dispatch sends a key and value back out through OnEvent, which ViewComponentRef subscribes to.
 */
using UnityEngine;

namespace Game.Utilities.View
{
    public class ViewComponent : MonoBehaviour
    {
        private PropsData Props;

        /// <summary>
        /// Starts as an empty lambda, so Dispatch can invoke it without a null check.
        /// </summary>
        internal event OnEventDelegate OnEvent = (a, b) => { };

        public T GetProp<T>(string key)
        {
            // Can be null on inspector preview etc
            if (Props == null) return default(T);
            // A missing key yields default(T); a stored value of another type throws when cast.
            return Props.Get<T>(key);
        }

        internal void InitializeBindings(PropsData data)
        {
            Props = data;
        }

        public void Dispatch(string key, object value)
        {
            OnEvent(key, value);
        }
    }
}
