// Stand-in for UniRx's Observable, Unit, Pair and AddTo (library, not rebuilt): the operators callers use hand on to
// System.Reactive; the frame-based ones count the engine stand-in's frames.
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using UniRx.Triggers;
using UnityEngine;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
    /// <summary>The one value of a notification that carries nothing.</summary>
    [Serializable]
    public readonly struct Unit : IEquatable<Unit>
    {
        public static Unit Default => default;

        public bool Equals(Unit other) => true;

        public override bool Equals(object obj) => obj is Unit;

        public override int GetHashCode() => 0;

        public override string ToString() => "()";
    }

    /// <summary>Two consecutive elements of a sequence.</summary>
    public readonly struct Pair<T>
    {
        public Pair(T previous, T current)
        {
            Previous = previous;
            Current = current;
        }

        public T Previous { get; }

        public T Current { get; }

        public override string ToString() => $"({Previous}, {Current})";
    }

    /// <summary>The observables and operators of UniRx that callers use.</summary>
    public static class Observable
    {
        /// <summary>One Unit on the next frame, then completion.</summary>
        public static IObservable<Unit> NextFrame() => Rx.Create<Unit>(o => MainThreadDispatcher.AfterFrames(1, () =>
        {
            o.OnNext(Unit.Default);
            o.OnCompleted();
        }));

        public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate) => Rx.Where(source, predicate);

        public static IObservable<TResult> Select<T, TResult>(this IObservable<T> source, Func<T, TResult> selector) => Rx.Select(source, selector);

        public static IObservable<T> Take<T>(this IObservable<T> source, int count) => Rx.Take(source, count);

        /// <summary>The first element that matches, then completion.</summary>
        public static IObservable<T> First<T>(this IObservable<T> source, Func<T, bool> predicate) => Rx.FirstAsync(source, predicate);

        /// <summary>Each element paired with the one before it, from the second element on.</summary>
        public static IObservable<Pair<T>> Pairwise<T>(this IObservable<T> source)
            => Rx.Select(Rx.Where(Rx.Buffer(source, 2, 1), b => b.Count == 2), b => new Pair<T>(b[0], b[1]));

        /// <summary>Each element, the given number of frames later.</summary>
        public static IObservable<T> DelayFrame<T>(this IObservable<T> source, int frameCount)
            => Rx.SelectMany(source, v => Rx.Create<T>(o => MainThreadDispatcher.AfterFrames(frameCount, () =>
            {
                o.OnNext(v);
                o.OnCompleted();
            })));

        /// <summary>The elements until the component's object is disabled.</summary>
        public static IObservable<T> TakeUntilDisable<T>(this IObservable<T> source, Component target)
            => Rx.TakeUntil(source, target.OnDisableAsObservable());

        public static ReadOnlyReactiveProperty<T> ToReadOnlyReactiveProperty<T>(this IObservable<T> source) => new ReadOnlyReactiveProperty<T>(source);
    }

    /// <summary>Ties a subscription to the life of an object or a collection of disposables.</summary>
    public static class DisposableExtensions
    {
        public static T AddTo<T>(this T disposable, ICollection<IDisposable> container) where T : IDisposable
        {
            container.Add(disposable);
            return disposable;
        }

        /// <summary>Disposes the subscription when the component's object is destroyed.</summary>
        public static T AddTo<T>(this T disposable, Component component) where T : IDisposable
        {
            if (component == null)
            {
                disposable.Dispose();
                return disposable;
            }
            return disposable.AddTo(component.gameObject);
        }

        /// <summary>Disposes the subscription when the object is destroyed.</summary>
        public static T AddTo<T>(this T disposable, GameObject gameObject) where T : IDisposable
        {
            if (gameObject == null)
            {
                disposable.Dispose();
                return disposable;
            }
            var trigger = gameObject.GetComponent<ObservableDestroyTrigger>();
            if (trigger == null)
            {
                trigger = gameObject.AddComponent<ObservableDestroyTrigger>();
                if (!trigger.awakened)
                {
                    trigger.WatchUntilAwake();
                }
            }
            trigger.Disposables.Add(disposable);
            return disposable;
        }
    }
}
