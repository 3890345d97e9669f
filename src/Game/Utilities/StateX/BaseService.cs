using System;
using UniRx;

namespace Game.Utilities.StateX
{
    /// <summary>
    ///     The base class for any service that should be connected to the <see cref="StateManager"/>
    /// </summary>
    public abstract class BaseService : IDisposable
    {
        /// <summary>
        ///     A subject that is executed every time view should be updated.
        ///     Any updates are expected to be in the relevant lifecycle hooks, and not on something like a button click.
        /// </summary>
        public readonly Subject<BaseService> StateChanged = new Subject<BaseService>();

        /// <summary>
        ///     The class of disposables of this service, that will be cleaned up when the service is disposed of
        /// </summary>
        private readonly CompositeDisposable disposables = new CompositeDisposable();

        /// <summary>
        /// Disposes owned subscriptions first, then completes StateChanged for its observers.
        /// </summary>
        public virtual void Dispose()
        {
            disposables.Dispose();
            StateChanged.Dispose();
        }

        /// <summary>
        ///     Registers a disposable into the disposable cache, used by <see cref="DisposableExtensions"/> method
        /// </summary>
        /// <param name="disposable">A disposable to dispose when service is disposed</param>
        /// <typeparam name="T">A type of disposable</typeparam>
        internal void RegisterForDisposal<T>(T disposable) where T : IDisposable
        {
            disposables.Add(disposable);
        }

        /// <summary>
        /// The finalizer disposes too, so a service that is never freed still releases its
        /// subscriptions once it is collected.
        /// </summary>
        ~BaseService()
        {
            Dispose();
        }

        /// <summary>
        ///     Used to trigger an update to any interested parties, such as View
        /// </summary>
        public void Update()
        {
            StateChanged.OnNext(this);
        }
    }

    /// <summary>
    /// Hands subscriptions to a service so that disposing the service releases them.
    /// </summary>
    public static class DisposableExtensions
    {
        /// <summary>
        ///     Marks a disposable with a <see cref="BaseService"/> to handoff the disposal responsibility.
        ///     Use this for disposables related to your state. This will free the user from having to keep track of all disposables 
        /// </summary>
        /// <param name="disposable">A disposable you want to dispose later when service is disposed</param>
        /// <param name="container">A <see cref="BaseService"/> that will take the disposable into disposal cache</param>
        /// <typeparam name="T">A type of the disposable</typeparam>
        /// <exception cref="ArgumentNullException"></exception>
        public static T AddTo<T>(this T disposable, BaseService container) where T : IDisposable
        {
            // Null arguments fail here with a clear exception instead of later inside the
            // CompositeDisposable.
            if (disposable is null) throw new ArgumentNullException(nameof(disposable));
            if (container is null) throw new ArgumentNullException(nameof(container));

            container.RegisterForDisposal(disposable);
            return disposable;
        }
    }

    public static class ObservableExtensions
    {
        /// <summary>
        ///     Wires automatic <see cref="BaseService.Update"/> to happen whenever a collection event fires for <c>eg.Insert</c>, <c>Add</c>, or <c>Replace</c> inside a collection
        /// </summary>
        /// <param name="observable">A reactive collection with support for <see cref="IReadOnlyReactiveCollection{T}"/> in UniRx</param>
        /// <param name="container">A <see cref="BaseService"/> used to handle state update</param>
        /// <typeparam name="T">A value type of the collection</typeparam>
        /// <exception cref="ArgumentNullException"></exception>
        public static IReactiveCollection<T> NotifyUpdateTo<T>(this IReactiveCollection<T> observable, BaseService container)
        {
            if (observable is null) throw new ArgumentNullException(nameof(observable));
            if (container is null) throw new ArgumentNullException(nameof(container));

            // Count changes cover add, remove and clear. Replace keeps the count the same, so it
            // needs its own subscription.
            observable.ObserveCountChanged().Subscribe(e => container.Update()).AddTo(container);
            observable.ObserveReplace().Subscribe(e => container.Update()).AddTo(container);
            return observable;
        }

        /// <summary>
        ///     Wires automatic <see cref="BaseService.Update"/> to happen whenever a variable value would be updated inside a collection event fires for <c>eg.Insert</c>, <c>Add</c>, or <c>Replace</c> inside a collection
        /// </summary>
        /// <param name="observable">A reactive value with a base implementation for <see cref="IObservable{T}"/> in UniRx</param>
        /// <param name="container">A <see cref="BaseService"/> used to handle state update</param>
        /// <typeparam name="T">A value type to notify the update based on</typeparam>
        /// <exception cref="ArgumentNullException"></exception>
        public static IObservable<T> NotifyUpdateTo<T>(this IObservable<T> observable, BaseService container)
        {
            if (observable is null) throw new ArgumentNullException(nameof(observable));
            if (container is null) throw new ArgumentNullException(nameof(container));

            // Every emitted value calls Update, including one equal to the last value if the
            // source emits it again.
            observable.Subscribe(v => container.Update()).AddTo(container);
            return observable;
        }
    }
}
