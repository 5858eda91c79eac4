/*
 * Bundles a task with the window handle it targets, its camera task type and a timeout in one
 * mutable object.
 */
using System.Threading.Tasks;

namespace ValvoTec.MelnonexSDK
{
    /// <summary>
    /// Wrapper class hold the new task need to start, 
    /// </summary>
    public class CameraTaskWrapper
    {
        public nint WindowHandle { get; set; }
        public CameraTaskType TaskType { get; set; }
        public Task CameraTask { get; set; }
        public int Timeout { get; set; }
        /// <summary>
        /// The timeout defaults to zero when the caller gives none.
        /// </summary>
        public CameraTaskWrapper(nint windowHandle, CameraTaskType taskType, Task cameraTask, int timeout = 0)
        {
            WindowHandle = windowHandle;
            TaskType = taskType;
            CameraTask = cameraTask;
            Timeout = timeout;
        }
    }
}
