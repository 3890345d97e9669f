/*
 * Mirrors an ObservableList of PropsData as prefab instances under Parent, one ViewComponentRef
 * per item, in the same order. Each view gets its own PropsData, filled from the shared props for
 * the keys in Bindings and from the item's props for the keys in ListBindings. Later changes from
 * either source are forwarded into it. Inserts and removes on the list create or destroy views at
 * the same index, and after each one every view implementing IListViewUpdateReceiver receives its
 * index and the count. Bind must come first; Unbind detaches handlers but leaves the views in
 * place.
 */
using MimeDex.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Game.Utilities.View
{
    /// <summary>
    /// Pairs a view with the PropsData it was bound to. OnChange copies every changed key of the
    /// list item into that PropsData, including keys not named in ListBindings.
    /// </summary>
    public class ViewComponentRefItem
    {
        public ViewComponentRef Reference;
        public PropsData Props;

        public void OnChange(string key, object value, object oldValue)
        {
            Props[key] = value;
        }
    }

    [Serializable]
    public class ListViewComponentRef
    {
        [SerializeField] protected Transform Parent;
        [SerializeField] protected GameObject Prefab;
        [SerializeField] protected string[] Bindings;
        [SerializeField] protected string[] ListBindings;

        /// <summary>
        /// Raised with the item's index, the event key and the value whenever a view dispatches. It
        /// starts as an empty lambda, so invoking it needs no null check.
        /// </summary>
        public event OnListEventDelegate OnEvent = (a, b, c) => { };
        private PropsData globalProps;
        private List<ViewComponentRefItem> refComponents;

        private Func<PropsData, bool> ifCondition;

        /// <summary>
        /// Valid only after Bind, with indices matching the list's.
        /// </summary>
        public ViewComponent this[int index]
        {
            get
            {
                return refComponents[index].Reference.Element;
            }
        }

        public int Count { get { return refComponents.Count;} }

        public void Bind(ObservableList<PropsData> listProps, PropsData props, Func<PropsData, bool> ifCondition = null)
        {
            // Stored before any view is created, because CreateViewComponent passes it to each
            // view's Bind.
            this.ifCondition = ifCondition;

            // Save the props for further editing
            globalProps = props;
            // Create a new reference components list
            refComponents = new List<ViewComponentRefItem>();

            listProps.OnInsert += ListProps_OnInsert;
            listProps.OnRemove += ListProps_OnRemove;
            globalProps.OnChange += OnChange;

            // Create initial state
            foreach (var item in listProps)
            {
                refComponents.Add(CreateViewComponent(item));
            }

            // Sends index and count to the initial views.
            UpdateListView();
        }

        private void ListProps_OnInsert(PropsData value, int index)
        {
            // Indices stay aligned with the list because views are created, inserted and removed
            // in step with it.
            refComponents.Insert(index, CreateViewComponent(value));
            UpdateListView();
        }

        private void ListProps_OnRemove(PropsData value, int index)
        {
            // Detaches the removed item's forwarding before destroying its view, so later changes
            // to that item no longer reach a dead view.
            value.OnChange -= refComponents[index].OnChange;
            ViewComponentRef.Destroy(refComponents[index].Reference);
            refComponents.RemoveAt(index);

            UpdateListView();
        }

        public void Unbind(ObservableList<PropsData> listProps)
        {
            listProps.OnInsert -= ListProps_OnInsert;
            listProps.OnRemove -= ListProps_OnRemove;

            globalProps.OnChange -= OnChange;

            // Assumes the list and refComponents still have the same length and order.
            for (int i = 0; i < listProps.Count; i++)
            {
                listProps[i].OnChange -= refComponents[i].OnChange;
            }

            foreach (var refComponent in refComponents)
            {
                // The PropsData unbound here is the one that each view's Bind subscribed to.
                // ClearEvents drops the forwarding lambda into this list's OnEvent. The
                // GameObjects are not destroyed.
                refComponent.Reference.Unbind(refComponent.Props);
                refComponent.Reference.ClearEvents();
            }
        }

        /// <summary>
        /// Writes only keys that a view's props already hold, which are mostly the Bindings found
        /// at creation. Each write then reaches the view through its own change subscription. A key
        /// present in both sources is overwritten by the shared value.
        /// </summary>
        private void OnChange(string key, object value, object oldValue)
        {
            foreach (var refComponent in refComponents)
            {
                if (refComponent.Props.ContainsKey(key))
                {
                    refComponent.Props[key] = value;
                }
            }
        }

        private void UpdateListView()
        {
            for (int i = 0; i < refComponents.Count; i++)
            {
                IListViewUpdateReceiver receiver = refComponents[i].Reference.Element as IListViewUpdateReceiver;
                if (receiver == null) continue;
                receiver.OnListViewUpdate(new ListInfo(i, refComponents.Count));
            }
        }

        private ViewComponentRefItem CreateViewComponent(PropsData localProps)
        {
            var newLocalProps = new PropsData();
            var refComponent = new ViewComponentRefItem()
            {
                Reference = ViewComponentRef.Create(Prefab, Parent, Bindings.Concat(ListBindings).ToArray()),
                Props = newLocalProps
            };

            localProps.OnChange += refComponent.OnChange;

            foreach (var binding in Bindings)
            {
                if (globalProps.ContainsKey(binding))
                {
                    // A missing key is logged against Parent and left absent from the view's
                    // props.
                    newLocalProps[binding] = globalProps[binding];
                }
                else
                {
                    Debug.LogErrorFormat(Parent, "Missing binding for {0}", binding);
                }
            }

            foreach (var bind in ListBindings)
            {
                if (localProps.ContainsKey(bind))
                {
                    newLocalProps[bind] = localProps[bind];
                }
                else
                {
                    Debug.LogErrorFormat(Parent, "Missing list binding for {0}", bind);
                }
            }

            refComponent.Reference.OnEvent += (key, value) =>
            {
                // The index is looked up at event time, so it stays correct after inserts and
                // removes shift items; it is -1 once the item has been removed.
                OnEvent.Invoke(refComponents.IndexOf(refComponent), key, value);
            };

            // Bound only after all keys are copied, so the view starts with the full set.
            refComponent.Reference.Bind(newLocalProps, ifCondition);
            return refComponent;
        }
    }
}
