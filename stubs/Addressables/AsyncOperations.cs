// Stand-in for Addressables' operation handles (an asset loading library, not rebuilt): an operation does its work at the end
// of the next frame (not synchronously), then completes its task and its status.
using System;
using System.Collections;
using System.Threading.Tasks;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    /// <summary>How an operation ended.</summary>
    public enum AsyncOperationStatus
    {
        None,
        Succeeded,
        Failed
    }

    /// <summary>An operation whose work runs at the end of the frame after its start.</summary>
    internal abstract class ResourceOperation
    {
        int startFrame;

        internal object key;

        internal AsyncOperationStatus Status { get; private set; }

        internal Exception Error { get; private set; }

        internal bool IsDone => Status != AsyncOperationStatus.None;

        internal void Start()
        {
            startFrame = Time.frameCount;
            EngineLoop.AtEndOfFrame(Tick);
        }

        void Tick()
        {
            if (Time.frameCount > startFrame)
            {
                Complete();
            }
            else
            {
                EngineLoop.AtEndOfFrame(Tick);
            }
        }

        /// <summary>Does the work now, unless already done.</summary>
        internal void Complete()
        {
            if (IsDone)
            {
                return;
            }
            try
            {
                Status = Run() ? AsyncOperationStatus.Succeeded : AsyncOperationStatus.Failed;
            }
            catch (Exception e)
            {
                Error = e;
                Status = AsyncOperationStatus.Failed;
            }
            if (Status == AsyncOperationStatus.Failed)
            {
                Error = Error ?? new InvalidOperationException("No asset found for the key " + key);
                Debug.LogError(Error.Message);
            }
            Finish();
        }

        protected abstract bool Run();

        protected abstract void Finish();
    }

    internal sealed class ResourceOperation<T> : ResourceOperation
    {
        readonly Func<T> work;
        readonly TaskCompletionSource<T> source = new TaskCompletionSource<T>();

        internal ResourceOperation(Func<T> work)
        {
            this.work = work;
        }

        internal T Result { get; private set; }

        internal Task<T> Task => source.Task;

        protected override bool Run()
        {
            Result = work();
            return Result is Object o ? o != null : Result != null;
        }

        protected override void Finish() => source.TrySetResult(Result);
    }

    /// <summary>A handle on an operation; yield it in a coroutine to wait for it.</summary>
    public struct AsyncOperationHandle : IEnumerator
    {
        internal readonly ResourceOperation op;

        internal AsyncOperationHandle(ResourceOperation op)
        {
            this.op = op;
        }

        public bool IsValid() => op != null;

        object IEnumerator.Current => null;

        bool IEnumerator.MoveNext() => op != null && !op.IsDone;

        void IEnumerator.Reset()
        {
        }
    }

    /// <summary>A handle on an operation giving a TObject; yield it in a coroutine to wait for it.</summary>
    public struct AsyncOperationHandle<TObject> : IEnumerator
    {
        internal readonly ResourceOperation<TObject> op;

        internal AsyncOperationHandle(ResourceOperation<TObject> op)
        {
            this.op = op;
        }

        public TObject Result => op.Result;

        public AsyncOperationStatus Status => op?.Status ?? AsyncOperationStatus.None;

        public Task<TObject> Task => op.Task;

        public static implicit operator AsyncOperationHandle(AsyncOperationHandle<TObject> handle) => new AsyncOperationHandle(handle.op);

        object IEnumerator.Current => null;

        bool IEnumerator.MoveNext() => op != null && !op.IsDone;

        void IEnumerator.Reset()
        {
        }
    }
}
