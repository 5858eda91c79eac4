/*
 * Holds one queued device task with its type and timeout in milliseconds; zero, the default, makes
 * the queue run it synchronously with no limit.
 */
using System.Threading.Tasks;

namespace ValvoTec.MelnonexSDK
{
    internal class DeviceTaskWrapper
    {
        public DeviceTaskType TaskType { get; set; }
        public Task DeviceTask { get; set; }
        public int Timeout { get; set; }

        public DeviceTaskWrapper(DeviceTaskType taskType, Task deviceTask, int timeout = 0)
        {
            TaskType = taskType;
            DeviceTask = deviceTask;
            Timeout = timeout;
        }
    }
}
