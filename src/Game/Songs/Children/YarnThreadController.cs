/*
 * Runs queued coroutine jobs one after another on a lazily created singleton object. Add enqueues
 * jobs, and RunJobs starts each in turn and waits for it to finish. Clear drops everything,
 * restarts the runner and then raises the static OnClear event that thread segments listen to.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Game.Songs.Children {
    public class YarnThreadController : MonoBehaviour
    {
        /// <summary>
        /// Starts as an empty delegate, so Clear can invoke it even with no subscribers.
        /// </summary>
        public static Action OnClear = () => { };

        static YarnThreadController current = null;
        public static YarnThreadController Instance
        {
            get
            {
                if (current == null)
                {
                    // Creates the controller on a new GameObject the first time it is needed, or
                    // after the previous one was destroyed.
                    var go = new GameObject(nameof(YarnThreadController));
                    current = go.AddComponent<YarnThreadController>();
                }

                return current;
            }
        }

        Queue<IEnumerator> list = new Queue<IEnumerator>(100);

        public void Add(IEnumerator enumerator)
        {
            this.list.Enqueue(enumerator);
        }

        public void Clear()
        {
            // StopAllCoroutines also stops the runner and the job in progress, so the runner has
            // to be started again before threads are notified.
            StopAllCoroutines();
            list.Clear();
            StartCoroutine(RunJobs());
            OnClear();
        }

        void Start()
        {
            StartCoroutine(RunJobs());
        }

        IEnumerator RunJobs()
        {
            while (true)
            {
                if (list.Count == 0)
                {
                    // Polls once per frame while the queue is empty.
                    yield return 0;
                    continue;
                }

                var enumerator = list.Dequeue();
                // Waits for each job to finish before the next is dequeued, so jobs run strictly
                // in FIFO order.
                yield return StartCoroutine(enumerator);
            }
        }

        void OnDestroy()
        {
            current = null;
        }
    }
}
