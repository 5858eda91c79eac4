/*
 * Base device error with an optional numeric ErrorCode; the message-only constructor leaves
 * ErrorCode at 0, so 0 also means no code was given.
 */
using System;

namespace ValvoTec.Core.Exceptions
{
    public class DeviceException : Exception
    {
        public int ErrorCode { get; set; }
        
        public DeviceException(string message, int code) : base(message)
        {
            ErrorCode = code;
        }

        public DeviceException(string message) : base(message)
        {
        }
    }
}
