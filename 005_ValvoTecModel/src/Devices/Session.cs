/*
 * Holds one viewing session's channel id, native display handle, and start and end times, with no
 * behaviour of its own.
 */
using System;

namespace ValvoTec.Model.Devices
{
    public class Session
    {
        public string ChannelId { get; set; }

        public IntPtr DisplayHandle { get; set; }
        public DateTime StartTime { get; set; }

        public DateTime EndTime { get; set; }   
    }
}
