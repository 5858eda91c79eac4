/*
 * Device error for an exceeded memory limit; without arguments its message is MemoryLimitExceeded
 * and its ErrorCode is 0.
 */
namespace ValvoTec.Core.Exceptions
{
    public class MemoryLimitException : DeviceException
    {
        public MemoryLimitException(string message = "MemoryLimitExceeded") : base(message)
        {
        }
    }
}
