/*
 * Error for an offline device; it derives from Exception and not DeviceException, so a catch for
 * DeviceException does not catch it.
 */
using System;

namespace ValvoTec.Core.Exceptions
{
    public class DeviceOfflineException : Exception
    {
        public DeviceOfflineException(string message) : base(message)
        {
        }
    }
}
