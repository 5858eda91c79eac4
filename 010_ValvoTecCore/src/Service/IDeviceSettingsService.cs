using ValvoTec.Model.DeviceSettings;
using ValvoTec.Model.Devices;

namespace ValvoTec.Core.Service
{
    /// <summary>
    /// Contract for reading and writing configuration on a recorder or camera, either per device or
    /// per channel; each Get returns the device's current values and each Set returns whether the
    /// device accepted the write.
    /// </summary>
    public interface IDeviceSettingsService
    {
        /// <summary>
        /// Raised when the set of remote devices attached to a recorder changes; GetRemoteDevices
        /// returns nothing, so results reach callers through this event.
        /// </summary>
        event System.EventHandler<Events.RemoteDeviceEventArgs> RemoteDevicesChanged;

        /// <summary>
        /// Get the ptz control settings from the device.
        /// </summary>
        /// <param name="channel"></param>
        /// <returns></returns>
        PTZControlSettings GetPtzControlSettings(Channel channel);

        /// <summary>
        /// Set the ptzControlsettings from the device
        /// </summary>
        /// <param name="channel"></param>
        /// <param name="settings"></param>
        /// <returns></returns>
        bool SetPtzControlSettings(Channel channel, PTZControlSettings settings);

        /// <summary>
        /// Synchronize device time.
        /// </summary>
        /// <param name="device"></param>
        void SynchronizeDeviceTime(Device device);

        /// <summary>
        /// Get the network settings from the device
        /// </summary>
        /// <param name="device"></param>
        /// <returns></returns>
        NetworkSettings GetNetworkSettings(Device device);

        /// <summary>
        /// Set the network settings from the device
        /// </summary>
        /// <param name="device"></param>
        /// <param name="settings"></param>
        /// <returns></returns>

        bool SetNetworkSettings(Device device, NetworkSettings settings);

        /// <summary>
        /// Check if network parameters is correct form device
        /// </summary>
        /// <param name="device"></param>
        /// <returns></returns>

        bool IsNetworkError(Device device);

        /// <summary>
        /// Get the Dvrip port from the device
        /// </summary>
        /// <param name="device"></param>
        /// <returns></returns>
        NetworkSettings GetDvripSettings(Device device);

        /// <summary>
        /// Set the dvrip settings from the device
        /// </summary>
        /// <param name="device"></param>
        /// <param name="settings"></param>
        /// <returns></returns>
        bool SetDvripSettings(Device device, NetworkSettings settings);

        /// <summary>
        /// Get ddns settings from device
        /// </summary>
        /// <param name="device"></param>
        /// <returns></returns>
        NetworkSettings GetDdnsSettings(Device device);

        /// <summary>
        /// Set ddns settings from device
        /// </summary>
        /// <param name="device"></param>
        /// <param name="settings"></param>
        /// <returns></returns>
        bool SetDdnsSettings(Device device, NetworkSettings settings);

        /// <summary>
        /// Gets the access filter settings from a device.
        /// </summary>
        /// <param name="device"></param>
        /// <returns></returns>
        NetworkSettings GetAccessFilterSettings(Device device);

        /// <summary>
        /// Sets the access filter settings on a device.
        /// </summary>
        /// <param name="device"></param>
        /// <param name="settings"></param>
        /// <returns></returns>
        bool SetAccessFilterSettings(Device device, NetworkSettings settings);

        /// <summary>
        /// Get email settings from device
        /// </summary>
        /// <param name="device"></param>
        /// <returns></returns>
        NetworkSettings GetEmailSettings(Device device);

        /// <summary>
        /// Set email settings from device
        /// </summary>
        /// <param name="device"></param>
        /// <param name="settings"></param>
        /// <returns></returns>
        bool SetEmailSettings(Device device, NetworkSettings settings);

        /// <summary>
        /// Gets if a provided email have access to a mailer
        /// </summary>
        /// <param name="device"></param>
        /// <returns></returns>
        bool SMTPEmailTest(Device device);

        /// <summary>
        /// Get multicast settings from device
        /// </summary>
        /// <param name="device"></param>
        /// <returns></returns>
        NetworkSettings GetMulticastSettings(Device device);

        /// <summary>
        /// Set multicast settings from device
        /// </summary>
        /// <param name="device"></param>
        /// <param name="settings"></param>
        /// <returns></returns>
        bool SetMulticastSettings(Device device, NetworkSettings settings);


        /// <summary>
        /// Get the image settings from the device.
        /// </summary>
        /// <param name="channel"></param>
        /// <returns></returns>
        VisualEffect GetImageSettings(Channel channel);

        /// <summary>
        /// Set the image settings from the device.
        /// </summary>
        /// <param name="channel"></param>
        /// <param name="setting"></param>
        /// <returns></returns>
        bool SetImageSettings(Channel channel, VisualEffect setting);

        /// <summary>
        /// Get the video loss settings from the device.
        /// </summary>
        /// <param name="channel"></param>
        /// <returns></returns>
        IvsSettings GetVideoLossSettings(Channel channel);
        /// <summary>
        /// Set the video loss settings from the device.
        /// </summary>
        /// <param name="channel"></param>
        /// <param name="settings"></param>
        /// <returns></returns>
        bool SetVideoLossSettings(Channel channel, IvsSettings settings);

        /// <summary>
        /// Get the camera masking settings from device
        /// </summary>
        /// <param name="channel"></param>
        /// <returns></returns>
        IvsSettings GetCameraMaskingSettings(Channel channel);

        /// <summary>
        /// Set the camera masking settings from device
        /// </summary>
        /// <param name="channel"></param>
        /// <param name="settings"></param>
        /// <returns></returns>
        bool SetCameraMaskingSettings(Channel channel, IvsSettings settings);

        /// <summary>
        /// Set the motion detection settings from IVS
        /// </summary>
        /// <param name="channel"></param>
        /// <param name="settings"></param>
        /// <returns></returns>
        bool SetMotionDetectionSettings(Channel channel, IvsSettings settings);

        /// <summary>
        /// Get the smart audio settings from device.
        /// </summary>
        /// <param name="channel"></param>
        /// <returns></returns>
        IvsSettings GetSmartAudioSettings(Channel channel);

        /// <summary>
        /// Set the smart audio settings from the device.
        /// </summary>
        /// <param name="channel"></param>
        /// <param name="settings"></param>
        /// <returns></returns>
        bool SetSmartAudioSettings(Channel channel, IvsSettings settings);

        /// <summary>
        /// Get the smart facial settings from device.
        /// </summary>
        /// <param name="channel"></param>
        /// <returns></returns>
        IvsSettings GetSmartFacialSettings(Channel channel);

        /// <summary>
        /// Set the smart facial settings from the device.
        /// </summary>
        /// <param name="channel"></param>
        /// <param name="settings"></param>
        /// <returns></returns>
        bool SetSmartFacialSettings(Channel channel, IvsSettings settings);

        /// <summary>
        /// Get Alarm settings of the alarm channel with device
        /// </summary>
        /// <param name="device"></param>
        /// <param name="alarmChannel"></param>
        /// <returns></returns>
        AlarmItem GetAlarmSettings(Device device, int alarmChannel);

        /// <summary>
        /// Set Alarm settings of the alarm channel with device
        /// </summary>
        /// <param name="device"></param>
        /// <param name="alarmItem"></param>
        /// <returns></returns>
        bool SetAlarmSettings(Device device, AlarmItem alarmItem);

        /// <summary>
        /// sets the alarm name
        /// </summary>
        /// <param name="device"></param>
        /// <param name="alarmItem"></param>
        /// <returns></returns>
        bool SetAlarmName(Device device, AlarmItem alarmItem);

        /// <summary>
        /// Get recording plan settings from device
        /// </summary>
        /// <param name="channel"></param>
        /// <returns></returns>
        RecordingSettings GetRecordingPlanSettings(Channel channel);

        /// <summary>
        /// Set recording plan settings from device
        /// </summary>
        /// <param name="channel"></param>
        /// <param name="settings"></param>
        /// <returns></returns>
        bool SetRecordingPlanSettings(Channel channel, RecordingSettings settings);

        /// <summary>
        /// Get recording control settings from device
        /// </summary>
        /// <param name="channel"></param>
        /// <returns></returns>
        RecordingSettings GetRecordingControlSettings(Channel channel);

        /// <summary>
        /// Set recording control settings from device
        /// </summary>
        /// <param name="channel"></param>
        /// <param name="settings"></param>
        /// <returns></returns>
        bool SetRecordingControlSettings(Channel channel, RecordingSettings settings);


        /// <summary>
        /// Gets the account settings from a device.
        /// </summary>
        /// <param name="device"></param>
        /// <returns></returns>
        AccountSettings GetDeviceAccountSettings(Device device);

        /// <summary>
        /// Creates a new user on the device.
        /// </summary>
        /// <param name="device"></param>
        /// <param name="userInfo"></param>
        /// <returns></returns>
        bool CreateNewUser(Device device, UserInfo userInfo);

        /// <summary>
        /// Edits a user settings on the device.
        /// </summary>
        /// <param name="device"></param>
        /// <param name="oldUserInfo"></param>
        /// <param name="newUserInfo"></param>
        /// <returns></returns>
        bool EditUser(Device device, UserInfo oldUserInfo, UserInfo newUserInfo);

        /// <summary>
        /// Edits a user password on the device.
        /// </summary>
        /// <param name="device"></param>
        /// <param name="oldUserInfo"></param>
        /// <param name="newUserInfo"></param>
        /// <returns></returns>
        bool EditUserPassword(Device device, UserInfo oldUserInfo, UserInfo newUserInfo);

        /// <summary>
        /// Delete user from the device.
        /// </summary>
        /// <param name="device"></param>
        /// <param name="userInfo"></param>
        /// <returns></returns>
        bool DeleteUser(Device device, UserInfo userInfo);

        /// <summary>
        /// Creates a new user group on the device.
        /// </summary>
        /// <param name="device"></param>
        /// <param name="groupInfo"></param>
        /// <returns></returns>
        bool CreateNewUserGroup(Device device, GroupInfo groupInfo);

        /// <summary>
        /// Edits a user group on the device.
        /// </summary>
        /// <param name="device"></param>
        /// <param name="oldGroupInfo"></param>
        /// <param name="newGroupInfo"></param>
        /// <returns></returns>
        bool EditUserGroup(Device device, GroupInfo oldGroupInfo, GroupInfo newGroupInfo);

        /// <summary>
        /// Deletes a user group from the device.
        /// </summary>
        /// <param name="device"></param>
        /// <param name="groupInfo"></param>
        /// <returns></returns>
        bool DeleteUserGroup(Device device, GroupInfo groupInfo);

        /// <summary>
        /// Get video to encode settings from device
        /// </summary>
        /// <param name="channel"></param>
        /// <returns></returns>
        EncoderDeviceSettings GetAudioVideoSettings(Channel channel);

        /// <summary>
        /// Get audio and video capabilities from device
        /// </summary>
        /// <param name="channel"></param>
        /// <param name="settings"></param>
        /// <returns></returns>
        EncoderDeviceSettings GetAudioVideoCaps(Channel channel, EncoderDeviceSettings settings);

        /// <summary>
        /// Set video to encode settings from device
        /// </summary>
        /// <param name="channel"></param>
        /// <param name="settings"></param>
        /// <returns></returns>
        bool SetAudioVideoSettings(Channel channel, EncoderDeviceSettings settings);

        /// <summary>
        /// Get photo (snapshot) settings from device
        /// </summary>
        /// <param name="channel"></param>
        /// <returns></returns>
        EncoderDeviceSettings GetPhotoSettings(Channel channel);

        /// <summary>
        /// Set photo (snapshot) settings from device
        /// </summary>
        /// <param name="channel"></param>
        /// <param name="encoderDeviceSettings"></param>
        /// <returns></returns>
        bool SetPhotoSettings(Channel channel, EncoderDeviceSettings encoderDeviceSettings);

        /// <summary>
        /// Get overlay settings from device
        /// </summary>
        /// <param name="channel"></param>
        /// <returns></returns>
        EncoderDeviceSettings GetOverlapSettings(Channel channel);

        /// <summary>
        /// Set overlay settings from device
        /// </summary>
        /// <param name="channel"></param>
        /// <param name="settings"></param>
        /// <returns></returns>
        Enums.DeviceSettingsResult SetOverlapSettings(Channel channel, EncoderDeviceSettings settings);

        /// <summary>
        /// Get overlay settings from device
        /// </summary>
        /// <param name="channel"></param>
        /// <returns></returns>
        OverlaySettings GetOverlaySettings(Channel channel);

        /// <summary>
        /// Get storage not exist settings from device;
        /// </summary>
        /// <param name="device"></param>
        /// <returns></returns>
        AbnormalitySettings GetStorageNonexistentSettings(Device device);

        /// <summary>
        /// Set storage not exist settings from device;
        /// </summary>
        /// <param name="device"></param>
        /// <param name="settings"></param>
        /// <returns></returns>
        bool SetStorageNonexistentSettings(Device device, AbnormalitySettings settings);

        /// <summary>
        /// Get storage low space settings from device;
        /// </summary>
        /// <param name="device"></param>
        /// <returns></returns>
        AbnormalitySettings GetStorageLowSpaceSettings(Device device);


        /// <summary>
        /// Set storage low space settings settings from device;
        /// </summary>
        /// <param name="device"></param>
        /// <param name="settings"></param>
        /// <returns></returns>
        bool SetStorageLowSpaceSettings(Device device, AbnormalitySettings settings);


        /// <summary>
        /// Get storage failure settings from device;
        /// </summary>
        /// <param name="device"></param>
        /// <returns></returns>
        AbnormalitySettings GetStorageFailureSettings(Device device);

        /// <summary>
        /// Set storage failure settings from device;
        /// </summary>
        /// <param name="device"></param>
        /// <param name="settings"></param>
        /// <returns></returns>
        bool SetStorageFailureSettings(Device device, AbnormalitySettings settings);

        /// <summary>
        /// Get net abort settings from device;
        /// </summary>
        /// <param name="device"></param>
        /// <returns></returns>
        AbnormalitySettings GetNetAbortSettings(Device device);

        /// <summary>
        /// Set net abort settings from device;
        /// </summary>
        /// <param name="device"></param>
        /// <param name="settings"></param>
        /// <returns></returns>
        bool SetNetAbortSettings(Device device, AbnormalitySettings settings);

        /// <summary>
        /// Get ip conflict settings from device;
        /// </summary>
        /// <param name="device"></param>
        /// <returns></returns>
        AbnormalitySettings GetIpConflictSettings(Device device);

        /// <summary>
        /// Set ip conflict settings from device;
        /// </summary>
        /// <param name="device"></param>
        /// <param name="settings"></param>
        /// <returns></returns>
        bool SetIpConflictSettings(Device device, AbnormalitySettings settings);

        /// <summary>
        /// Get local configuration settings from device;
        /// </summary>
        /// <param name="device"></param>
        /// <returns></returns>
        DeviceMaintenanceSettings GetLocalConfigurationSettings(Device device);

        /// <summary>
        /// Set local configuration settings from device;
        /// </summary>
        /// <param name="device"></param>
        /// <param name="settings"></param>
        /// <returns></returns>
        bool SetLocalConfigurationSettings(Device device, DeviceMaintenanceSettings settings);

        /// <summary>
        /// Get hour date settings from device;
        /// </summary>
        /// <param name="device"></param>
        /// <returns></returns>
        DeviceMaintenanceSettings GetHourDateSettings(Device device);

        /// <summary>
        /// Set hour date settings from device;
        /// </summary>
        /// <param name="device"></param>
        /// <param name="settings"></param>
        /// <returns></returns>
        bool SetHourDateSettings(Device device, DeviceMaintenanceSettings settings);

        /// <summary>
        /// Get rs232 settings from device;
        /// </summary>
        /// <param name="device"></param>
        /// <returns></returns>
        DeviceMaintenanceSettings GetRs232Settings(Device device);

        /// <summary>
        /// Set rs232 settings from device;
        /// </summary>
        /// <param name="device"></param>
        /// <param name="settings"></param>
        /// <returns></returns>
        bool SetRs232Settings(Device device, DeviceMaintenanceSettings settings);

        /// <summary>
        /// Get self maintenance settings from device;
        /// </summary>
        /// <param name="device"></param>
        /// <returns></returns>
        DeviceMaintenanceSettings GetSelfMaintenanceSettings(Device device);

        /// <summary>
        /// Set self maintenance settings from device;
        /// </summary>
        /// <param name="device"></param>
        /// <param name="settings"></param>
        /// <returns></returns>
        bool SetSelfMaintenanceSettings(Device device, DeviceMaintenanceSettings settings);

        /// <summary>
        /// Get version settings from device;
        /// </summary>
        /// <param name="device"></param>
        /// <returns></returns>
        DeviceMaintenanceSettings GetVersionSettings(Device device);

        /// <summary>
        /// Get local disk settings from device.
        /// </summary>
        /// <param name="device"></param>
        /// <returns></returns>
        DiskManagementSettings GetLocalDiskSettings(Device device);

        /// <summary>
        /// Get remote disk settings from device
        /// </summary>
        /// <param name="device"></param>
        /// <returns></returns>
        DiskManagementSettings GetRemoteDiskSettings(Device device);

        /// <summary>
        /// Set remote disk settings from device.
        /// </summary>
        /// <param name="device"></param>
        /// <param name="settings"></param>
        /// <returns></returns>
        bool SetRemoteDiskSettings(Device device, DiskManagementSettings settings);


        /// <summary>
        /// Get remote device settings from device 
        /// </summary>
        /// <param name="device"></param>
        /// <returns></returns>
        RemoteDeviceSettings GetRemoteDeviceSettings(Device device);

        /// <summary>
        /// Get remote devices from device.
        /// </summary>
        /// <param name="device"></param>
        void GetRemoteDevices(Device device);

        /// <summary>
        /// Set the remote device settings from device 
        /// </summary>
        /// <param name="device"></param>
        /// <param name="settings"></param>
        /// <returns></returns>
        bool SetRemoteDeviceSettings(Device device, RemoteDeviceSettings settings);

        /// <summary>
        /// Get web settings from device
        /// </summary>
        /// <param name="device"></param>
        /// <returns></returns>
        int GetWebSettings(Device device);

        /// <summary>
        /// Get the motion detection settings from device.
        /// </summary>
        /// <param name="channel"></param>
        /// <returns></returns>
        IvsSettings GetMotionDetectionSettings(Channel channel);

        /// <summary>
        /// Format the disk from device.
        /// </summary>
        /// <param name="device"></param>
        /// <param name="diskNumber"></param>
        /// <returns></returns>
        bool FormatDisk(Device device, int diskNumber);

        /// <summary>
        /// Set disk to read &amp; write from device.
        /// </summary>
        /// <param name="device"></param>
        /// <param name="diskNumber"></param>
        /// <returns></returns>
        bool SetDiskReadWriteMode(Device device, int diskNumber);

        /// <summary>
        /// Set disk to read only from device.
        /// </summary>
        /// <param name="device"></param>
        /// <param name="diskNumber"></param>
        /// <returns></returns>
        bool SetDiskReadOnlyMode(Device device, int diskNumber);

        /// <summary>
        /// Reboot the device.
        /// </summary>
        /// <param name="device"></param>
        /// <returns></returns>
        bool RebootDevice(Device device);
    }
}
