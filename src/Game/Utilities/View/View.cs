/*
 * Declares view callbacks: a ready notification, keyed event delegates with an optional list
 * index, and a receiver for list updates that takes a ListInfo.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Game.Utilities.View
{
    public interface IComponentReadyReceiver
    {
        void OnReady();
    }

    public delegate void OnEventDelegate(string key, object value);
    public delegate void OnListEventDelegate(int index, string key, object value);

    public interface IListViewUpdateReceiver
    {
        void OnListViewUpdate(ListInfo listInfo);
    }
}
