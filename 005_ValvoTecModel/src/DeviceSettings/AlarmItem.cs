/*
 * Describes one alarm input as plain properties: its channel number, name, schedule periods and
 * durations, then the linked reactions. Those reactions are channel recording, alarm outputs, PTZ
 * controls, tours and snapshots, each with an enable flag and a target list, followed by
 * client-side message, email, upload and buzzer flags.
 */
using ValvoTec.Model.DeviceSettings.Enums;
using System.Collections.Generic;

namespace ValvoTec.Model.DeviceSettings
{
    public class AlarmItem : BaseDeviceSettings
    {
        //device settings
        public bool IsEnabled { get; set; }
        public int EventDuration { get; set; }
        public int ChannelNumber { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// This and the other list properties are never initialised, so an item built with the
        /// default constructor has null lists.
        /// </summary>
        public List<Schedule> PeriodList { get; set; }
        public int Duration { get; set; }
        public AlarmOutputType AlarmType { get; set; }
        public bool IsChannelRecordingEnabled { get; set; }
        public List<int> ChannelRecordingList { get; set; }
        public int ChannelRecordingDelay { get; set; }
        public bool IsAlarmOutputEnabled { get; set; }
        public List<int> AlarmOutputList { get; set; }
        public int AlarmOutputDelay { get; set; }
        public bool IsPtzLinkEnabled { get; set; }
        public List<PtzItem> PtzControls { get; set; }
        public bool IsTourEnabled { get; set; }
        public List<int> TourList { get; set; }
        public bool IsSnapshotEnabled { get; set; }
        public List<int> SnapshotList { get; set; }
        //client settings
        public bool IsShowMessageEnabled { get; set; }
        public bool IsSendEmailEnabled { get; set; }
        public bool IsAlarmUploadEnabled { get; set; }
        public bool IsBuzzerEnabled { get; set; }

    }
}
