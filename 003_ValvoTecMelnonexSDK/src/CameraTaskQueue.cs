using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using NLog;
using ValvoTec.Core;
using static ValvoTec.Core.Utils.DictionaryUtils;

namespace ValvoTec.MelnonexSDK
{
    /// <summary>
    /// 大华摄像头任务队列
    /// </summary>
    public class CameraTaskQueue
    {
        static Logger logger = LogManager.GetCurrentClassLogger();
        BlockingRemovableQueue<CameraTaskWrapper> _queue;
        /// <summary>
        /// Maps each queued task to the source that can cancel it. An entry is added on enqueue and
        /// removed once the task has run or been dropped. A lookup miss means there is no cancel
        /// check.
        /// </summary>
        ConcurrentDictionary<Task, CancellationTokenSource> _cancellationDictionary = new ConcurrentDictionary<Task, CancellationTokenSource>();

        /// <summary>
        /// 摄像头任务队列
        /// </summary>
        public CameraTaskQueue()
        {
            _queue = new BlockingRemovableQueue<CameraTaskWrapper>();
            // A single consumer loop takes wrappers in queue order and runs them one at a time.
            // Only an InvalidOperationException ends the loop; any other exception is logged and
            // the next wrapper is taken.
            // It runs on a thread of its own: blocked there for the queue's life, it would hold a pool thread.
            Task.Factory.StartNew(() =>
            {
                while (true)
                {
                    try
                    {
                        var wrapper = _queue.Take();
                        // 判断任务是否已经被取消
                        if (_cancellationDictionary.TryGetValue(wrapper.CameraTask, out var cancellationTokenSource))
                        {
                            // 如果任务取消，则不执行任务
                            if (cancellationTokenSource.IsCancellationRequested)
                            {
                                // 并从 _cancellationDictionary 中移除
                                _cancellationDictionary.Remove(wrapper.CameraTask);
                                continue;
                            }
                        }
                        // 如果有设置超时
                        if (wrapper.Timeout != 0)
                        {
                            // 如果设置了会话超时，则最多等待到超时
                            TimeoutAfter(wrapper.CameraTask, wrapper.Timeout).Wait();
                        }
                        else
                        {
                            // Runs on the consumer thread, so the next wrapper is not taken until
                            // this task finishes. A fault inside the action is stored on the task
                            // and does not reach the catch below.
                            wrapper.CameraTask.RunSynchronously();
                        }
                        _cancellationDictionary.Remove(wrapper.CameraTask);
                    }
                    catch (System.InvalidOperationException)
                    {
                        // Ends the consumer loop permanently, and no task queued afterwards is
                        // ever run.
                        break;
                    }
                    catch (Exception ex)
                    {
                        logger.Error(ex, "Error while executing camera task.");
                    }
                }
            }, TaskCreationOptions.LongRunning);
        }

        /// <summary>
        /// 添加任务
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="taskAction">任务动作</param>
        /// <param name="taskType">任务类型</param>
        /// <param name="handle">换窗口句柄</param>
        /// <param name="timeout">会话超时时间</param>
        /// <returns></returns>
        public Task<T> AppendTask<T>(Func<T> taskAction, CameraTaskType taskType, IntPtr handle = default, int timeout = 0)
        {
            var cancellationTokenSource = new CancellationTokenSource();
            // Created cold. Only the consumer loop starts it, so awaiting the returned task waits
            // for its turn in the queue. It is registered before being enqueued so the consumer
            // always finds its source.
            var task = new Task<T>(taskAction, cancellationTokenSource.Token);
            _cancellationDictionary[task] = cancellationTokenSource;
            _queue.Enqueue(new CameraTaskWrapper(handle,taskType, task,timeout));
            return task;
        }
    /// <summary>
    /// 添加无返回值任务
    /// </summary>
    /// <param name="taskAction">任务动作</param>
    /// <param name="taskType">任务类型</param>
    /// <param name="handle">换窗口句柄</param>
    /// <param name="timeout">会话超时时间</param>
    /// <returns></returns>
        public Task AppendTask(Action taskAction, CameraTaskType taskType, IntPtr handle,int timeout = 0)
        {
            return AddTask(taskAction, taskType, handle, timeout);
        }

        /// <summary>
        /// 添加开始任务
        /// </summary>
        /// <param name="startAction"></param>
        /// <param name="handle"></param>
        /// <returns></returns>
        public Task AppendStart(Action startAction, IntPtr handle)
        {
            return AddTask(startAction, CameraTaskType.StartVisualization, handle);
        }
        
        /// <summary>
        /// 停止摄像头正在使用的所有任务
        /// </summary>
        /// <param name="stopAction"></param>
        /// <param name="handle"></param>
        /// <returns></returns>
        public Task AppendStop(Action stopAction, IntPtr handle)
        {
            // 删除相同窗口使用中的所有任务
            _queue.RemoveAll(t => t.TaskType == CameraTaskType.StartVisualization && t.WindowHandle == handle)
                .ForEach(t =>
                {
                    // 如果正在使用，则取消
                    if (_cancellationDictionary.TryGetValue(t.CameraTask,out var cancellationTokenSource))
                    {
                        // A task built with this token that has not started moves to the Canceled
                        // state, so callers awaiting the dropped start see a cancellation rather
                        // than waiting for a run that never comes.
                        cancellationTokenSource.Cancel();
                        // 并从 _cancellationDictionary 中移除
                        _cancellationDictionary.Remove(t.CameraTask);
                    }
                });
            // Queued only after the pending starts for this window are removed. A start the
            // consumer has already taken is no longer in the queue, so it finishes first and this
            // stop runs after it.
            return AddTask(stopAction, CameraTaskType.StopVisualization, handle);
        }

        /// <summary>
        /// 添加任务
        /// </summary>
        /// <param name="taskAction"></param>
        /// <param name="taskType"></param>
        /// <param name="handle"></param>
        /// <param name="timeout"></param>
        /// <returns></returns>
        private Task AddTask(Action taskAction, CameraTaskType taskType, IntPtr handle,int timeout = 0)
        {
            var cancellationTokenSource = new CancellationTokenSource();
            var task = new Task(taskAction, cancellationTokenSource.Token);
            _cancellationDictionary[task] = cancellationTokenSource;
            _queue.Enqueue(new CameraTaskWrapper( handle,taskType, task,timeout));
            return task;
        }

        /// <summary>
        /// 释放资源
        /// </summary>
        public void Dispose()
        {
            _queue.CompleteAdding();
        }
        
        /// <summary>
        /// 超时等待任务
        /// </summary>
        /// <param name="task"></param>
        /// <param name="millisecondsTimeout"></param>
        private async Task TimeoutAfter(Task task, int millisecondsTimeout)
        {
            // Starts the task on the thread pool rather than the consumer thread, so the wait can
            // be cut short. After a timeout only an error is logged: the task keeps running and
            // the loop moves on to the next wrapper while it runs. A timeout of -1 makes
            // Task.Delay wait without limit.
            task.Start();
            var runingTask = task; 
            var delayTask = Task.Delay(millisecondsTimeout);
            // WhenAny returns whichever task finished first, and a reference match means the work
            // beat the timeout.
            if (runingTask == await Task.WhenAny(runingTask,delayTask))
            {
                // Awaiting again rethrows a fault or cancellation of the work. The loop's Wait()
                // surfaces this as an AggregateException, which is logged there.
                await task;
                return;
            }
            logger.Error("Timeout while executing task.");
        }
    }
}
