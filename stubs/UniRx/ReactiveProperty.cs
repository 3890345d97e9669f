// Stand-in for UniRx's ReactiveProperty (library, not rebuilt): a value that tells its subscribers of each change, over
// System.Reactive's Subject.
using System;
using System.Collections.Generic;
using System.Reactive.Subjects;
using UnityEngine;

namespace UniRx
{
    /// <summary>A value that can be read and observed.</summary>
    public interface IReadOnlyReactiveProperty<T> : IObservable<T>
    {
        T Value { get; }
    }

    /// <summary>An observable value that sends its current value on Subscribe and each change after it.</summary>
    [Serializable]
    public class ReactiveProperty<T> : IReadOnlyReactiveProperty<T>, IDisposable
    {
        [SerializeField] T value;
        [NonSerialized] Subject<T> changes;

        public ReactiveProperty()
        {
        }

        public ReactiveProperty(T initialValue)
        {
            value = initialValue;
        }

        /// <summary>Decides whether a new value is a change.</summary>
        protected virtual IEqualityComparer<T> EqualityComparer => EqualityComparer<T>.Default;

        public T Value
        {
            get => value;
            set
            {
                if (!EqualityComparer.Equals(this.value, value))
                {
                    SetValueAndForceNotify(value);
                }
            }
        }

        Subject<T> Changes => changes ?? (changes = new Subject<T>());

        public void SetValueAndForceNotify(T value)
        {
            this.value = value;
            changes?.OnNext(value);
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            observer.OnNext(value);
            return Changes.Subscribe(observer);
        }

        public void Dispose()
        {
            changes?.OnCompleted();
            changes?.Dispose();
            changes = null;
        }

        public override string ToString() => value == null ? "(null)" : value.ToString();
    }

    /// <summary>A value kept from the latest element of a source, observable but not settable.</summary>
    public class ReadOnlyReactiveProperty<T> : IReadOnlyReactiveProperty<T>, IDisposable
    {
        readonly ReactiveProperty<T> latest = new ReactiveProperty<T>();
        readonly IDisposable connection;

        public ReadOnlyReactiveProperty(IObservable<T> source)
        {
            connection = source.Subscribe(v => latest.Value = v);
        }

        public T Value => latest.Value;

        public IDisposable Subscribe(IObserver<T> observer) => latest.Subscribe(observer);

        public void Dispose()
        {
            connection.Dispose();
            latest.Dispose();
        }
    }
}
