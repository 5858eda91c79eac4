/*
 * Carries the settings for five kinds of abnormal condition as plain properties with no logic:
 * storage, free space, device error, offline and IP conflict. Each kind repeats one pattern: a
 * detection switch, an alarm-output switch with its list of ints and a delay, then client-side
 * reactions (message, email, buzzer). Storage, space and device error also carry an alarm-upload
 * flag. Offline and IP conflict have no upload flag and instead add a channel switch with its own
 * list and delay. Validity comes from the inherited IsValid flag.
 */
using System.Collections.Generic;

namespace ValvoTec.Model.DeviceSettings
{
    public class AbnormalitySettings : BaseDeviceSettings
    {
        #region Properties

        #region Storage

        public bool IsStorageDetectionEnabled { get; set; }
        public bool IsStorageAlarmEnabled { get; set; }

        /// <summary>
        /// No constructor sets any list in this class, so this and every other list property stays
        /// null until a caller assigns it; check before enumerating.
        /// </summary>
        public List<int> StorageAlarmList { get; set; }

        public int StorageAlarmDelay { get; set; }
        // Client
        public bool IsStorageShowMessageEnabled { get; set; }

        public bool IsStorageSendEmailEnabled { get; set; }

        public bool IsStorageAlarmUploadEnabled { get; set; }

        public bool IsStorageBuzzerEnabled { get; set; }

        #endregion

        #region Space

        public bool IsSpaceDetectionEnabled { get; set; }
        /// <summary>
        /// Only the space category has a threshold, and it is a bare int with no range check here.
        /// </summary>
        public int MinimumFreeSpace { get; set; }
        public bool IsSpaceAlarmEnabled { get; set; }

        public List<int> SpaceAlarmList { get; set; }

        public int SpaceAlarmDelay { get; set; }
        // Client
        public bool IsSpaceShowMessageEnabled { get; set; }

        public bool IsSpaceSendEmailEnabled { get; set; }

        public bool IsSpaceAlarmUploadEnabled { get; set; }

        public bool IsSpaceBuzzerEnabled { get; set; }

        #endregion

        #region Device error

        public bool IsDeviceErrorDetectionEnabled { get; set; }
        public bool IsDeviceErrorAlarmEnabled { get; set; }

        public List<int> DeviceErrorAlarmList { get; set; }

        public int DeviceErrorAlarmDelay { get; set; }
        // Client
        public bool IsDeviceErrorShowMessageEnabled { get; set; }

        public bool IsDeviceErrorSendEmailEnabled { get; set; }

        public bool IsDeviceErrorAlarmUploadEnabled { get; set; }

        public bool IsDeviceErrorBuzzerEnabled { get; set; }

        #endregion

        #region Offline

        public bool IsOfflineDetectionEnabled { get; set; }
        public bool IsOfflineChannelEnabled { get; set; }

        /// <summary>
        /// Kept apart from OfflineAlarmList, so the channel reaction and the alarm reaction each
        /// hold their own targets and their own delay.
        /// </summary>
        public List<int> OfflineChannelList { get; set; }

        public int OfflineChannelDelay { get; set; }

        public bool IsOfflineAlarmEnabled { get; set; }

        public List<int> OfflineAlarmList { get; set; }

        public int OfflineAlarmDelay { get; set; }
        // Client
        public bool IsOfflineShowMessageEnabled { get; set; }

        public bool IsOfflineSendEmailEnabled { get; set; }

        public bool IsOfflineBuzzerEnabled { get; set; }

        #endregion

        #region IP conflict

        public bool IsIpConflictDetectionEnabled { get; set; }
        public bool IsIpConflictChannelEnabled { get; set; }

        public List<int> IpConflictChannelList { get; set; }

        public int IpConflictChannelDelay { get; set; }

        public bool IsIpConflictAlarmEnabled { get; set; }

        public List<int> IpConflictAlarmList { get; set; }

        public int IpConflictAlarmDelay { get; set; }
        // Client
        public bool IsIpConflictShowMessageEnabled { get; set; }

        public bool IsIpConflictSendEmailEnabled { get; set; }

        public bool IsIpConflictBuzzerEnabled { get; set; }


        #endregion

        #endregion
    }
}
