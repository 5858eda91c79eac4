/*
 * Lets consumer threads block until an item arrives, take the first item that matches a predicate
 * within a timeout, or pull out every matching item at once, all over one list guarded by _lock.
 * Enqueue and CompleteAdding call PulseAll, which wakes every waiting Take and TryTake so each one
 * re-tests its own condition. After CompleteAdding, Enqueue drops items without error, and later
 * calls to Take and TryTake throw InvalidOperationException.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Diagnostics;

namespace ValvoTec.Core
{
    /// <summary>
    /// Blocking queue that solely blocks when it's Take method is invoked while queue is empty. It's even permitted to removed item from queue via TryTake method.
    /// Implementation is based on PulseAll which means a loop that Takes from queue must be permitted that Take could fail.
    /// </summary>
    public class BlockingRemovableQueue<T>
    {
        private readonly object _lock = new object();
        private readonly List<T> _list = new List<T>();

        private bool _completedAdding;

        public bool IsCompletedAdding
        {
            get { return _completedAdding; }
        }

        private bool _isQueueEmpty = true;

        public bool IsQueueEmpty
        {
            get { return _isQueueEmpty; }
            private set { _isQueueEmpty = value; }
        }

        public void Enqueue(T t)
        {

            if (IsCompletedAdding)
            {
                return;
            }

            lock (_lock)
            {
                _list.Add(t);
                // PulseAll wakes every waiter, including TryTake callers whose predicate the new
                // item may not match; each of them loops back and tests again.
                Monitor.PulseAll(_lock);
            }
        }

        public List<T> RemoveAll(Predicate<T> predicate)
        {
            lock (_lock)
            {
                // FindAll and RemoveAll run inside one lock, so no Enqueue or take can slip in
                // between the two passes.
                var list = _list.FindAll(predicate);
                _list.RemoveAll(predicate);

                return list;
            }
        }

        public T Take()
        {
            if (IsCompletedAdding)
                throw new InvalidOperationException("Queue is complete for adding.");

            lock (_lock)
            {
                // This is a loop because PulseAll can wake this thread after another taker has
                // already emptied the list.
                while (_list.Count <= 0)
                {
                    if (IsCompletedAdding)
                        throw new InvalidOperationException("Queue is complete for adding.");

                    IsQueueEmpty = true;
                    if (!Monitor.Wait(_lock)) return default(T);
                }
                IsQueueEmpty = false;
                var t = _list[0];
                _list.RemoveAt(0);
                return t;
            }
        }

        public bool TryTake(out T t, Predicate<T> predicate, TimeSpan timeout)
        {
            if (IsCompletedAdding)
                throw new InvalidOperationException("Queue is complete for adding.");

            var stopwatch = Stopwatch.StartNew();
            lock (_lock)
            {
                int i;
                while ((i = _list.FindIndex(predicate)) < 0)
                {
                    // The remaining wait is recomputed from the stopwatch on each pass. For
                    // example, a 5 s timeout woken by a non-matching item after 2 s waits at most
                    // 3 s more, and once elapsed time exceeds the timeout the method returns false
                    // with default(T).
                    TimeSpan time = stopwatch.Elapsed;
                    if (time > timeout || !Monitor.Wait(_lock, timeout - time))
                    {
                        t = default(T);
                        return false;
                    }
                }

                t = _list[i];
                _list.RemoveAt(i);
                return true;
            }
        }

        public void CompleteAdding()
        {
            _completedAdding = true;
            lock (_lock)
            {
                Monitor.PulseAll(_lock);
            }
        }
    }
}
