/*
 * Export error with an optional numeric code that stays 0 when only a message is given; it does
 * not derive from DeviceException.
 */
using System;

namespace ValvoTec.Core.Exceptions
{
    public class ExportException : Exception
    {
        public int ErrorCode { get; set; }

        public ExportException(string message, int code) : base(message)
        {
            ErrorCode = code;
        }

        public ExportException(string message) : base(message)
        {
        }
    }
}
