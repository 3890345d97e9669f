// Stand-in for UniRx's ReactiveCommand (library, not rebuilt): Execute sends its parameter to the subscribers.
using System;
using System.Reactive.Subjects;

namespace UniRx
{
    /// <summary>A command whose executions can be observed.</summary>
    public class ReactiveCommand<T> : IObservable<T>, IDisposable
    {
        readonly Subject<T> executions = new Subject<T>();

        public void Execute(T parameter) => executions.OnNext(parameter);

        public IDisposable Subscribe(IObserver<T> observer) => executions.Subscribe(observer);

        public void Dispose() => executions.OnCompleted();
    }

    /// <summary>A command without a parameter.</summary>
    public class ReactiveCommand : ReactiveCommand<Unit>
    {
        public void Execute() => Execute(Unit.Default);
    }
}
