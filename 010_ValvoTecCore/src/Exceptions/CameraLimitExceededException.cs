/*
 * Device error for an exceeded camera limit; without arguments its message is LimitExceeded and
 * its ErrorCode is 0.
 */
namespace ValvoTec.Core.Exceptions
{
    public class CameraLimitExceededException : DeviceException
    {
        public CameraLimitExceededException(string message = "LimitExceeded") : base(message)
        {
        }
    }
}
