// Stand-in for UniRx's ReactiveCollection (library, not rebuilt): a list that tells its observers of count changes and
// replaced items.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reactive.Subjects;

namespace UniRx
{
    /// <summary>An item replaced in a reactive collection.</summary>
    public readonly struct CollectionReplaceEvent<T>
    {
        public CollectionReplaceEvent(int index, T oldValue, T newValue)
        {
            Index = index;
            OldValue = oldValue;
            NewValue = newValue;
        }

        public int Index { get; }

        public T OldValue { get; }

        public T NewValue { get; }
    }

    /// <summary>The observable side of a reactive collection.</summary>
    public interface IReadOnlyReactiveCollection<T> : IEnumerable<T>
    {
        IObservable<int> ObserveCountChanged();

        IObservable<CollectionReplaceEvent<T>> ObserveReplace();
    }

    /// <summary>A reactive collection that can be changed.</summary>
    public interface IReactiveCollection<T> : IList<T>, IReadOnlyReactiveCollection<T>
    {
    }

    /// <summary>A list whose count changes and replacements are observable.</summary>
    [Serializable]
    public class ReactiveCollection<T> : Collection<T>, IReactiveCollection<T>, IDisposable
    {
        [NonSerialized] readonly Subject<int> countChanged = new Subject<int>();
        [NonSerialized] readonly Subject<CollectionReplaceEvent<T>> replaced = new Subject<CollectionReplaceEvent<T>>();

        public ReactiveCollection()
        {
        }

        public ReactiveCollection(IEnumerable<T> collection) : base(new List<T>(collection))
        {
        }

        public IObservable<int> ObserveCountChanged() => countChanged;

        public IObservable<CollectionReplaceEvent<T>> ObserveReplace() => replaced;

        /// <summary>
        /// Only the new count is sent here; UniRx's collection also sends an add event with the
        /// index and item before the count, and removing and clearing likewise send their own
        /// events there.
        /// </summary>
        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            countChanged.OnNext(Count);
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            countChanged.OnNext(Count);
        }

        protected override void ClearItems()
        {
            int before = Count;
            base.ClearItems();
            if (before > 0)
            {
                countChanged.OnNext(Count);
            }
        }

        protected override void SetItem(int index, T item)
        {
            var old = this[index];
            base.SetItem(index, item);
            replaced.OnNext(new CollectionReplaceEvent<T>(index, old, item));
        }

        public void Dispose()
        {
            countChanged.OnCompleted();
            replaced.OnCompleted();
        }
    }
}
