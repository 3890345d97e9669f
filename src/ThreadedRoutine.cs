/*
 * Runs an action on a new thread and exposes a coroutine that starts the thread and yields each
 * frame until the action has finished.
 */
using System.Collections;
using System.Collections.Generic;
using System.Threading;

public class ThreadedRoutine
{
    protected System.Action action;
    protected Thread thread;
    public bool Complete { get; protected set; }

    public ThreadedRoutine(System.Action action)
    {
        this.action = action;
        thread = new Thread(ProcessAction);
    }

    /// <summary>
    /// Run can be started only once, because a Thread cannot be restarted.
    /// </summary>
    public IEnumerator Run()
    {
        thread.Start();
        while (!Complete)
        {
            yield return 0;
        }
    }

    protected void ProcessAction()
    {
        Complete = false;
        action();
        Complete = true;
    }
}
