// Stand-in for Cysharp's UniTask (library, not rebuilt): an awaitable over Task whose waits resume on the engine stand-in's
// frames (single-threaded: continuations run inline from the frame loop, never on the thread pool).
using System;
using System.Collections;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using UniRx;
using UnityEngine;

namespace Cysharp.Threading.Tasks
{
    /// <summary>An asynchronous operation without a result, awaitable and usable as an async method's return type.</summary>
    [AsyncMethodBuilder(typeof(AsyncUniTaskMethodBuilder))]
    public readonly struct UniTask
    {
        readonly Task task;

        public UniTask(Task task)
        {
            this.task = task;
        }

        public Task AsTask() => task ?? Task.CompletedTask;

        /// <summary>Resumes where the operation completes, without capturing any context.</summary>
        public ConfiguredTaskAwaitable.ConfiguredTaskAwaiter GetAwaiter() => AsTask().ConfigureAwait(false).GetAwaiter();

        /// <summary>Resumes on the next frame.</summary>
        public static UniTask Yield() => WaitUntil(() => true);

        /// <summary>Resumes once the given scaled (or unscaled) time has passed over the frames.</summary>
        public static UniTask Delay(int millisecondsDelay, bool ignoreTimeScale = false)
        {
            float seconds = millisecondsDelay / 1000f;
            float start = ignoreTimeScale ? Time.unscaledTime : Time.time;
            return WaitUntil(() => (ignoreTimeScale ? Time.unscaledTime : Time.time) - start >= seconds);
        }

        /// <summary>Resumes on the first frame, from the next one on, where the condition no longer holds.</summary>
        public static UniTask WaitWhile(Func<bool> predicate) => WaitUntil(() => !predicate());

        public static UniTask WhenAll(params UniTask[] tasks) => new UniTask(Task.WhenAll(tasks.Select(t => t.AsTask())));

        /// <summary>A coroutine that waits for the operation and throws its exception.</summary>
        public IEnumerator ToCoroutine()
        {
            var t = AsTask();
            while (!t.IsCompleted)
            {
                yield return null;
            }
            if (t.IsFaulted)
            {
                ExceptionDispatchInfo.Capture(t.Exception.InnerException).Throw();
            }
        }

        /// <summary>Completes the source with no synchronization context, so that its awaiters resume inline, on the frame loop.</summary>
        internal static void Complete(TaskCompletionSource<bool> source, Exception error)
        {
            var context = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(null);
            try
            {
                if (error == null)
                {
                    source.SetResult(true);
                }
                else
                {
                    source.SetException(error);
                }
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(context);
            }
        }

        static UniTask WaitUntil(Func<bool> predicate)
        {
            var source = new TaskCompletionSource<bool>();
            int first = Time.frameCount + 1;
            MainThreadDispatcher.EveryFrame(() =>
            {
                if (Time.frameCount < first)
                {
                    return true;
                }
                try
                {
                    if (!predicate())
                    {
                        return true;
                    }
                }
                catch (Exception e)
                {
                    Complete(source, e);
                    return false;
                }
                Complete(source, null);
                return false;
            });
            return new UniTask(source.Task);
        }
    }

    /// <summary>Builds the UniTask of an async method over Task's builder.</summary>
    public struct AsyncUniTaskMethodBuilder
    {
        AsyncTaskMethodBuilder inner;

        public static AsyncUniTaskMethodBuilder Create() => new AsyncUniTaskMethodBuilder { inner = AsyncTaskMethodBuilder.Create() };

        public UniTask Task => new UniTask(inner.Task);

        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine => inner.Start(ref stateMachine);

        public void SetStateMachine(IAsyncStateMachine stateMachine) => inner.SetStateMachine(stateMachine);

        public void SetResult() => inner.SetResult();

        public void SetException(Exception exception) => inner.SetException(exception);

        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine
            => inner.AwaitOnCompleted(ref awaiter, ref stateMachine);

        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine
            => inner.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
    }

    /// <summary>Awaiting the engine's coroutines.</summary>
    public static class UnityAsyncExtensions
    {
        /// <summary>Runs the routine as a coroutine of the given behaviour; completes when it ends.</summary>
        public static UniTask ToUniTask(this IEnumerator enumerator, MonoBehaviour coroutineRunner)
        {
            var source = new TaskCompletionSource<bool>();
            coroutineRunner.StartCoroutine(Run(enumerator, source));
            return new UniTask(source.Task);
        }

        static IEnumerator Run(IEnumerator enumerator, TaskCompletionSource<bool> source)
        {
            yield return enumerator;
            UniTask.Complete(source, null);
        }
    }
}
