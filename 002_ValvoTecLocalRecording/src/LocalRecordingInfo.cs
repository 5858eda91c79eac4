/*
 * State for one running recording, stored as values in the WindowsService timer dictionaries.
 * DriveScanner reads DriveId and invokes RestartAction when that drive fills up.
 */
using System;
using System.Threading.Tasks;

namespace ValvoTec.LocalRecording
{
    public class LocalRecordingInfo
    {
        public DateTime StartTime { get; set; }
        public DateTime RestartTime { get; set; }
        public long DriveId { get; set; }
        public Func<Task> RestartAction { get; set; }
        public System.Threading.Timer StopTimer { get; set; }
        public bool IsMotionActive { get; set; }
        public bool IsAlarmActive { get; set; }
        public Func<Task> StopTask { get; set; }
        public long ChannelId { get; set; }
    }
}
