/*
 * Binds one ViewComponent to a parent PropsData. Bind copies the keys named in Bindings into a new
 * child PropsData, hands that to the component, and from then on forwards every change of the
 * parent into the child. Component methods marked [Watch("key")] are found by reflection and
 * called with the new and old values when that key changes. An optional condition on the child
 * props switches the component's GameObject on or off. Events the component dispatches are raised
 * again from this reference's OnEvent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Game.Utilities.View
{
    [Serializable]
    public class ViewComponentRef
    {
        [SerializeField] private ViewComponent Component;
        [SerializeField] internal string[] Bindings;

        public ViewComponent Element { get { return Component; } }

        public event OnEventDelegate OnEvent = (a, b) => { };

        private PropsData childProps;
        private Func<PropsData, bool> ifCondition;

        private Dictionary<string, MethodInfo> watchMethods;

        public void Bind(PropsData props)
        {
            Bind(props, null);
        }

        public void Bind(PropsData props, Func<PropsData, bool> ifCondition)
        {
            childProps = new PropsData();
            this.ifCondition = ifCondition;
            
            foreach (var key in Bindings)
            {
                // Every name in Bindings is read from the parent when Bind runs.
                childProps[key] = props[key];
            }

            // Subscribes to every change of the parent, not only to the bound keys.
            props.OnChange += OnChange;
            Component.InitializeBindings(childProps);

            // Create a list of methods for this component, that has binding receivers
            watchMethods = Component.GetType()
                .GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static)
                .Where(method => method.GetCustomAttribute<WatchAttribute>() != null)
                .ToDictionary(method => method.GetCustomAttribute<WatchAttribute>().Name, method => method);
            // The Watch lookup above is keyed by name, so two methods watching the same key make
            // ToDictionary throw.
            Component.OnEvent += DispatchEvent;

            // Called after the props and the watch map are set up, so the receiver can read its
            // props.
            if (Component is IComponentReadyReceiver) (Component as IComponentReadyReceiver).OnReady();
            if (ifCondition is object) Component.gameObject.SetActive(ifCondition(childProps));
            // Makes sure the per-frame relay exists for computed props on every-frame updates.
            PropsUpdater.EnsureLoaded();
        }

        public void Unbind(PropsData props)
        {
            Component.OnEvent -= DispatchEvent;
            props.OnChange -= OnChange;
            childProps = null;
        }

        internal void ClearEvents()
        {
            // Replaces all subscribers with a no-op, which cuts off any forwarding attached from
            // outside.
            OnEvent = (a, b) => { };
        }

        private void DispatchEvent(string key, object value)
        {
            OnEvent(key, value);
        }

        private void OnChange(string key, object value, object oldValue)
        {
            // Things can get a bit weird when working with lists with delayed unbind
            if (Component == null)
            {
                Debug.LogErrorFormat("Unbounded component called OnChange with {0} {1}", key, value);
                return;
            }
            
            // Any changed key is written, including keys that were never bound.
            childProps[key] = value;

            if (watchMethods.ContainsKey(key))
            {
                // The watch method is called with the new and old value, so it must take two
                // parameters of compatible types or reflection throws.
                watchMethods[key].Invoke(Component, new object[] { value, oldValue });
            }

            if (ifCondition is object)
            {
                // Re-evaluated after every change, so the active state follows the current props.
                Component.gameObject.SetActive(ifCondition(childProps));
            }
        }

        internal static ViewComponentRef Create(GameObject prefab, Transform parent, string[] bindings)
        {
            // Only the prefab root is searched for the ViewComponent.
            GameObject g = UnityEngine.Object.Instantiate(prefab, parent);
            return new ViewComponentRef()
            {
                Component = g.GetComponent<ViewComponent>(),
                Bindings = bindings
            };
        }

        internal static void Destroy(ViewComponentRef viewComponentRef)
        {
            UnityEngine.Object.Destroy(viewComponentRef.Component.gameObject);
        }
    }

    /// <summary>
    /// Names the prop key that a component method reacts to.
    /// </summary>
    public class WatchAttribute : Attribute {
        public string Name { get; private set; }

        public WatchAttribute(string name) {
            Name = name;
        }
    }
}
