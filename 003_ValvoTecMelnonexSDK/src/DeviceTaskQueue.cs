/*
 * Runs device actions one at a time, in the order they are queued, on a single consumer loop.
 * AppendTask wraps each action in an unstarted task with its own cancellation source, records that
 * pair in a shared dictionary and enqueues a wrapper. Callers get that task back to await. The
 * loop skips tasks whose source was cancelled, runs the rest with or without a timeout, then drops
 * their entry. AppendStopAction cancels everything pending before queuing the stop action, and
 * Dispose stops further adding so that Take throws and the loop exits.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using NLog;
using ValvoTec.Core;
using ValvoTec.Core.Utils;

namespace ValvoTec.MelnonexSDK
{
    internal class DeviceTaskQueue
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();
        private BlockingRemovableQueue<DeviceTaskWrapper> _queue;
        /// <summary>
        /// Holds one entry per task that is queued or running; AppendStopAction reads an empty
        /// dictionary as "nothing left to stop".
        /// </summary>
        private ConcurrentDictionary<Task, CancellationTokenSource> _cancellationDictionary = new ConcurrentDictionary<Task, CancellationTokenSource>();

        public DeviceTaskQueue()
        {
            _queue = new BlockingRemovableQueue<DeviceTaskWrapper>();
            // The loop blocks on Take and ends only when Take throws InvalidOperationException.
            // It runs on a thread of its own: blocked there for the queue's life, it would hold a pool thread.
            Task.Factory.StartNew(() =>
            {
                while (true)
                {
                    try
                    {
                        var deviceTask = _queue.Take();
                        // A task whose source is already cancelled is dropped without running.
                        if (_cancellationDictionary.TryGetValue(deviceTask.DeviceTask, out var cancellationTokenSource))
                        {
                            if (cancellationTokenSource.IsCancellationRequested)
                            {
                                _cancellationDictionary.Remove(deviceTask.DeviceTask);
                                continue;
                            }
                        }
                        // With a non-zero timeout the loop waits at most that many milliseconds;
                        // on expiry it logs and moves on without stopping the task.
                        if (deviceTask.Timeout != 0)
                        {
                            // Wait wraps the task's exception in an AggregateException, so it
                            // reaches the general catch below and is logged.
                            TimeoutAfter(deviceTask.DeviceTask, deviceTask.Timeout).Wait();
                        }
                        else
                        {
                            // Runs on this loop's thread, so the next queued task starts only
                            // after this one returns.
                            deviceTask.DeviceTask.RunSynchronously();
                        }
                        // Removing the entry after the run keeps the dictionary limited to pending
                        // and running tasks.
                        _cancellationDictionary.Remove(deviceTask.DeviceTask);
                    }
                    catch (InvalidOperationException)
                    {
                        break;
                    }
                    catch (Exception ex)
                    {
                        logger.Error(ex, "Error while executing device queued task.");
                    }
                }
            }, TaskCreationOptions.LongRunning);
        }
        /// <summary>
        /// Same steps as AddTask, but returns a Task&lt;T&gt; whose result is the action's return
        /// value.
        /// </summary>
        public Task<T> AppendTask<T>(Func<T> taskAction, DeviceTaskType taskType, int timeout = 0)
        {
            var cancellationToken = new CancellationTokenSource();
            var result = new Task<T>(taskAction, cancellationToken.Token);
            _cancellationDictionary[result] = cancellationToken;
            _queue.Enqueue(new DeviceTaskWrapper(taskType, result, timeout));
            return result;
        }
        public Task AppendTask(Action taskAction, DeviceTaskType taskType, int timeout = 0)
            => AddTask(taskAction, taskType, timeout);

        public Task AppendStopAction(Action stopAction)
        {
            // Empties the queue; when nothing was pending and no task is running the stop action
            // is never queued and a completed task is returned.
            var tasksToBeRemoved = _queue.RemoveAll(t => true);
            if (tasksToBeRemoved.Count <= 0 && _cancellationDictionary.IsEmpty)
            {
                return Task.CompletedTask;
            }
            // Cancelling before start puts each removed task in the Canceled state, so anyone
            // awaiting it sees a cancellation instead of waiting forever.
            tasksToBeRemoved.ForEach(t =>
            {
                if (_cancellationDictionary.TryGetValue(t.DeviceTask, out var cancellationTokenSource))
                {
                    cancellationTokenSource.Cancel();
                    _cancellationDictionary.Remove(t.DeviceTask);
                }
            });
            // The queue was just emptied, so the stop action runs next, right after any task the
            // loop is executing now.
            return AddTask(stopAction, DeviceTaskType.StopTask, 0);
        }
        public void Dispose()
        {
            _queue.CompleteAdding();
        }

        private Task AddTask(Action taskAction, DeviceTaskType taskType, int timeout = 0)
        {
            var cancellationToken = new CancellationTokenSource();
            var result = new Task(taskAction, cancellationToken.Token);
            _cancellationDictionary[result] = cancellationToken;
            _queue.Enqueue(new DeviceTaskWrapper(taskType, result, timeout));
            return result;
        }
        /// <summary>
        /// Starts the task and races it against a delay; for example, with 5000 it waits at most
        /// five seconds. Awaiting the finished task rethrows its exception.
        /// </summary>
        private async Task TimeoutAfter(Task task, int millisecondsTimeout)
        {
            task.Start();
            if (task == await Task.WhenAny(task, Task.Delay(millisecondsTimeout)))
            {
                await task;
            }
            else
            {
                logger.Error($"Timeout while executing task.");
            }
        }
    }
}
