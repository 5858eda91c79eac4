using ValvoTec.Model.DeviceSettings.Enums;
using System.Collections.Generic;

namespace ValvoTec.Model.DeviceSettings
{
    /// <summary>
    /// The outer list holds one inner list of schedules per day of the week.
    /// </summary>
    public class RecordingSettings : BaseDeviceSettings
    {
        /// <summary>
        /// Recording schedules for each day of the week
        /// </summary>
        public List<List<Schedule>> RecordingSchedules { get; set; }

        /// <summary>
        /// Time the device will record automatically before an event
        /// </summary>
        public int PreRecordingTime { get; set; }

        public RecordingType MainStreamRecordingType { get; set; }
        /// <summary>
        /// This is null when there is no extra stream type.
        /// </summary>
        public RecordingType? ExtraStreamRecordingType { get; set; }
    }
}
