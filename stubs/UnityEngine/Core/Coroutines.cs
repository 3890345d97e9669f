// Stand-in for UnityEngine's coroutines and yield instructions (engine, not rebuilt), run by EngineLoop each frame.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Base of the values a coroutine yields to wait.</summary>
    public class YieldInstruction
    {
    }

    /// <summary>A running coroutine; yielding it waits for its end.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal readonly MonoBehaviour owner;
        internal object waitingFor;
        internal int readyFrame;
        internal float readyTime;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            Root = routine;
            stack.Push(routine);
        }

        internal IEnumerator Root { get; }

        internal bool Done { get; private set; }

        internal void Stop()
        {
            Done = true;
            stack.Clear();
            owner.coroutines.Remove(this);
        }

        /// <summary>Whether what the coroutine waits for has come, in the given phase of the frame.</summary>
        internal bool IsReady(EngineLoop.Phase phase)
        {
            switch (waitingFor)
            {
                case WaitForEndOfFrame _:
                    return phase == EngineLoop.Phase.EndOfFrame;
                case WaitForFixedUpdate _:
                    return phase == EngineLoop.Phase.FixedUpdate;
                case WaitForSeconds _:
                    return phase == EngineLoop.Phase.Update && Time.time >= readyTime;
                case Coroutine other:
                    return phase == EngineLoop.Phase.Update && other.Done;
                case AsyncOperation op:
                    return phase == EngineLoop.Phase.Update && op.isDone;
                default:
                    return phase == EngineLoop.Phase.Update && Time.frameCount >= readyFrame;
            }
        }

        /// <summary>Runs the routine to its next wait.</summary>
        internal void Step()
        {
            while (!Done)
            {
                if (stack.Count == 0)
                {
                    Stop();
                    return;
                }
                var top = stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Stop();
                    return;
                }
                if (Done)
                {
                    return;
                }
                if (!more)
                {
                    stack.Pop();
                    continue;
                }
                var current = top.Current;
                if (current is IEnumerator nested)
                {
                    stack.Push(nested);
                    continue;
                }
                if (current is Coroutine other && other.Done)
                {
                    continue;
                }
                waitingFor = current;
                readyFrame = Time.frameCount + 1;
                if (current is WaitForSeconds wait)
                {
                    readyTime = Time.time + wait.seconds;
                }
                return;
            }
        }
    }

    /// <summary>Waits the given scaled time.</summary>
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    /// <summary>Waits for the end of the frame.</summary>
    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    /// <summary>Waits for the next fixed step.</summary>
    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    /// <summary>A yield instruction that waits while keepWaiting is true.</summary>
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current => null;

        public bool MoveNext() => keepWaiting;

        public virtual void Reset()
        {
        }
    }

    /// <summary>Waits until the predicate is true.</summary>
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate)
        {
            this.predicate = predicate;
        }

        public override bool keepWaiting => !predicate();
    }

    /// <summary>Waits while the predicate is true.</summary>
    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;

        public WaitWhile(Func<bool> predicate)
        {
            this.predicate = predicate;
        }

        public override bool keepWaiting => predicate();
    }

    /// <summary>An operation that completes over frames, such as a scene load.</summary>
    public class AsyncOperation : YieldInstruction
    {
        Action<AsyncOperation> completedHandlers;

        public bool isDone { get; private set; }

        public float progress { get; internal set; }

        public bool allowSceneActivation { get; set; } = true;

        public event Action<AsyncOperation> completed
        {
            add
            {
                if (isDone)
                {
                    value(this);
                }
                else
                {
                    completedHandlers += value;
                }
            }
            remove => completedHandlers -= value;
        }

        internal void Complete()
        {
            progress = 1f;
            isDone = true;
            completedHandlers?.Invoke(this);
        }
    }
}
