/*
 * A first-in, first-out queue that refuses elements already enqueued. The queue keeps the order,
 * and the hash set checks membership. Dequeue does not remove from the set, so an element once
 * enqueued can never be enqueued again.
 */
using System.Collections.Generic;

namespace Game.Utilities
{
    public class UniqueQueue<T>
    {
        private readonly Queue<T> queue = new Queue<T>();
        private readonly HashSet<T> hashSet = new HashSet<T>();

        public int Count { get { return queue.Count; } }

        public bool Enqueue(T element)
        {
            // HashSet.Add returns false for a duplicate, and then the queue is left untouched.
            if (!hashSet.Add(element)) return false;
            queue.Enqueue(element);
            return true;
        }

        public T Dequeue()
        {
            return queue.Dequeue();
        }
    }
}
