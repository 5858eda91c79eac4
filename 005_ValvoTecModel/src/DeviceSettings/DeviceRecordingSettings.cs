using ValvoTec.Model.DeviceSettings.Enums;
using System.Collections.Generic;

namespace ValvoTec.Model.DeviceSettings
{
    /// <summary>
    /// This holds a flat list of schedules, where RecordingSettings uses one list per day. Both
    /// stream types are required here, not nullable.
    /// </summary>
    public class DeviceRecordingSettings : BaseDeviceSettings
    {
        /// <summary>
        /// Recording schedules for each day of the week
        /// </summary>
        public List<Schedule> RecordingSchedules { get; set; }

        /// <summary>
        /// Time the device will record automatically before an event
        /// </summary>
        public int PreRecordingTime { get; set; }

        public RecordingType MainStreamType { get; set; }
        public RecordingType ExtraStreamType { get; set; }
    }
}
