using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace MimeDex.Extensions
{
    /// <summary>A list that reports each insertion and removal with the item and its index; Clear reports every item, last first.</summary>
    public class ObservableList<T> : Collection<T>
    {
        public event Action<T, int> OnInsert;
        public event Action<T, int> OnRemove;

        public ObservableList(IEnumerable<T> items) : base(new List<T>(items))
        {
        }

        public ObservableList(int capacity) : base(new List<T>(capacity))
        {
        }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            OnInsert?.Invoke(item, index);
        }

        protected override void RemoveItem(int index)
        {
            var item = this[index];
            base.RemoveItem(index);
            OnRemove?.Invoke(item, index);
        }

        protected override void SetItem(int index, T item)
        {
            RemoveItem(index);
            InsertItem(index, item);
        }

        protected override void ClearItems()
        {
            for (int i = Count - 1; i >= 0; i--)
            {
                RemoveItem(i);
            }
        }
    }

    /// <summary>A dictionary that reports each value written through its indexer with (key, value, old value).</summary>
    public class ObservableDictionary<K, V> : Dictionary<K, V>
    {
        public event Action<K, V, V> OnChange;

        public ObservableDictionary(IDictionary<K, V> values) : base(values)
        {
        }

        public new V this[K key]
        {
            get => base[key];
            set
            {
                TryGetValue(key, out var old);
                base[key] = value;
                OnChange?.Invoke(key, value, old);
            }
        }
    }
}
