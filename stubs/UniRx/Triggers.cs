// Stand-in for UniRx.Triggers (library, not rebuilt): components that turn an object's engine messages (disable, destroy,
// 2D trigger entry) into observables.
using System;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using UnityEngine;

namespace UniRx.Triggers
{
    /// <summary>Disposes what was added to it when its object is destroyed.</summary>
    public class ObservableDestroyTrigger : MonoBehaviour
    {
        internal readonly CompositeDisposable Disposables = new CompositeDisposable();

        /// <summary>An object that never became active gets no OnDestroy: watches it until it wakes or goes.</summary>
        internal void WatchUntilAwake()
        {
            MainThreadDispatcher.EveryFrame(() =>
            {
                if (awakened || Disposables.IsDisposed)
                {
                    return false;
                }
                if (destroyed)
                {
                    Disposables.Dispose();
                    return false;
                }
                return true;
            });
        }

        void OnDestroy() => Disposables.Dispose();
    }

    /// <summary>Tells when its object is disabled.</summary>
    public class ObservableDisableTrigger : MonoBehaviour
    {
        internal readonly Subject<Unit> Disabled = new Subject<Unit>();

        void OnDisable() => Disabled.OnNext(Unit.Default);

        void OnDestroy() => Disabled.OnCompleted();
    }

    /// <summary>Tells of the 2D colliders that enter its object's triggers.</summary>
    public class ObservableTrigger2DTrigger : MonoBehaviour
    {
        internal readonly Subject<Collider2D> Entered = new Subject<Collider2D>();

        void OnTriggerEnter2D(Collider2D other) => Entered.OnNext(other);

        void OnDestroy() => Entered.OnCompleted();
    }

    /// <summary>The trigger observables of a component's object.</summary>
    public static class ObservableTriggerExtensions
    {
        public static IObservable<Unit> OnDisableAsObservable(this Component component) => Trigger<ObservableDisableTrigger>(component)?.Disabled ?? Completed<Unit>();

        public static IObservable<Collider2D> OnTriggerEnter2DAsObservable(this Component component) => Trigger<ObservableTrigger2DTrigger>(component)?.Entered ?? Completed<Collider2D>();

        static T Trigger<T>(Component component) where T : Component
        {
            if (component == null)
            {
                return null;
            }
            return component.GetComponent<T>() ?? component.gameObject.AddComponent<T>();
        }

        static IObservable<T> Completed<T>() => System.Reactive.Linq.Observable.Empty<T>();
    }
}
