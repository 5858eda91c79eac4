/*
 * Routes every device and channel configuration call to the camera SDK adapter registered for the
 * device's manufacturer. Each call goes through one of four Run helpers, so no exception reaches
 * the caller: the exception is logged with the device or channel, and with the settings being
 * written when there are any, and the call returns a fallback, default(T) unless stated otherwise.
 * The service also relays the RemoteDevicesChanged events of all registered message adapters as
 * its own event. It subscribes to the adapters on the first handler and detaches after the last,
 * so a caller must attach a handler before GetRemoteDevices to see its results.
 */
using Autofac.Features.Indexed;
using NLog;
using System;
using System.Linq;
using ValvoTec.Core;
using ValvoTec.Core.Enums;
using ValvoTec.Core.Events;
using ValvoTec.Core.Service;
using ValvoTec.Core.Utils;
using ValvoTec.Model.Devices;
using ValvoTec.Model.DeviceSettings;

namespace ValvoTec.Service
{
    /// <summary>
    /// Reads and writes device configuration through the adapter of the device's manufacturer. A
    /// failure is logged with the device and the settings, and reads as null, false or Error.
    /// </summary>
    public class DeviceSettingsService : IDeviceSettingsService
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Looked up with the indexer inside each Run's try block, so a manufacturer with no
        /// registered SDK is logged and yields the fallback just like a failing SDK call.
        /// </summary>
        private readonly IIndex<ManufacturerType, ICameraSDK> _adapters;
        /// <summary>
        /// Only enumerated through MessageAdapters, which asks for every ManufacturerType value
        /// with TryGetValue, so manufacturers without a message adapter are skipped rather than
        /// failing.
        /// </summary>
        private readonly IIndex<ManufacturerType, IMessageAdapter> _messageAdapters;
        /// <summary>
        /// One lock covers both the delegate and the adapter subscriptions, so the first add
        /// subscribes and the last remove unsubscribes exactly once even when handlers are attached
        /// and detached from several threads.
        /// </summary>
        private readonly object _eventLock = new object();
        /// <summary>
        /// Null exactly when no handler is attached; both accessors test this to detect the change
        /// between zero handlers and one.
        /// </summary>
        private EventHandler<RemoteDeviceEventArgs> _remoteDevicesChanged;

        /// <summary>
        /// The message adapters are subscribed only while this service has handlers of its own.
        /// </summary>
        public event EventHandler<RemoteDeviceEventArgs> RemoteDevicesChanged
        {
            add
            {
                lock (_eventLock)
                {
                    // Subscribes before adding, and only when going from no handlers to one: three
                    // adds subscribe each adapter once, not three times.
                    if (_remoteDevicesChanged == null)
                        foreach (var adapter in MessageAdapters) adapter.RemoteDevicesChanged += OnRemoteDevicesChanged;
                    _remoteDevicesChanged += value;
                }
            }
            remove
            {
                lock (_eventLock)
                {
                    _remoteDevicesChanged -= value;
                    // After two adds and two removes the delegate is null again, and the adapters
                    // are released on the second remove; removing a handler that was never
                    // attached while others remain changes nothing.
                    if (_remoteDevicesChanged == null)
                        foreach (var adapter in MessageAdapters) adapter.RemoteDevicesChanged -= OnRemoteDevicesChanged;
                }
            }
        }

        /// <summary>
        /// Only stores the two indexes; nothing is resolved or subscribed until a call or the first
        /// event handler needs it.
        /// </summary>
        public DeviceSettingsService(IIndex<ManufacturerType, ICameraSDK> adapters, IIndex<ManufacturerType, IMessageAdapter> messageAdapters)
        {
            _adapters = adapters;
            _messageAdapters = messageAdapters;
        }

        /// <summary>
        /// Evaluated afresh on each use: one lookup per enum value, nulls dropped, and Distinct so
        /// that an adapter instance registered under several manufacturers is subscribed once. The
        /// remove accessor detaches from whatever this yields at that moment, so it reaches the
        /// subscribed adapters only if the index hands back the same instances.
        /// </summary>
        private System.Collections.Generic.IEnumerable<IMessageAdapter> MessageAdapters => Enum.GetValues(typeof(ManufacturerType)).Cast<ManufacturerType>()
            .Select(m => _messageAdapters.TryGetValue(m, out var adapter) ? adapter : null).Where(a => a != null).Distinct();

        /// <summary>
        /// Re-raised with this service as sender instead of the adapter; the null-conditional makes
        /// an event that arrives after the last handler left a no-op.
        /// </summary>
        private void OnRemoteDevicesChanged(object sender, RemoteDeviceEventArgs e) => _remoteDevicesChanged?.Invoke(this, e);

        /// <summary>
        /// Device overload for calls whose arguments are not logged: the adapter is chosen by
        /// device.Manufacturer and the log gets only the device. The optional fallback is
        /// default(T), so a failed read returns null for a class result, false for bool and 0 for
        /// int.
        /// </summary>
        private T Run<T>(Device device, Func<ICameraSDK, T> call, T fallback = default)
        {
            try
            {
                return call(_adapters[device.Manufacturer]);
            }
            catch (Exception ex)
            {
                logger.HandleDeviceSettingsException(ex, device);
                return fallback;
            }
        }

        /// <summary>
        /// Same as the device overload, except that the manufacturer is taken from the channel's
        /// device and the channel is what gets logged.
        /// </summary>
        private T Run<T>(Channel channel, Func<ICameraSDK, T> call, T fallback = default)
        {
            try
            {
                return call(_adapters[channel.Device.Manufacturer]);
            }
            catch (Exception ex)
            {
                logger.HandleDeviceSettingsException(ex, channel);
                return fallback;
            }
        }

        /// <summary>
        /// Overload for writes: the settings are not handed to the SDK here, since the lambda
        /// already captures them; they serve only the log entry, which includes them unless they
        /// are null.
        /// </summary>
        private T Run<T, TSettings>(Device device, TSettings settings, Func<ICameraSDK, T> call, T fallback = default)
        {
            try
            {
                return call(_adapters[device.Manufacturer]);
            }
            catch (Exception ex)
            {
                // For an unconstrained type parameter this comparison is false whenever TSettings
                // is a value type, so value-type settings always take the second branch.
                if (settings == null)
                    logger.HandleDeviceSettingsException(ex, device);
                else
                    logger.HandleDeviceSettingsException(ex, device, settings);
                return fallback;
            }
        }

        /// <summary>
        /// Channel counterpart of the settings overload; the manufacturer again comes from
        /// channel.Device.
        /// </summary>
        private T Run<T, TSettings>(Channel channel, TSettings settings, Func<ICameraSDK, T> call, T fallback = default)
        {
            try
            {
                return call(_adapters[channel.Device.Manufacturer]);
            }
            catch (Exception ex)
            {
                if (settings == null)
                    logger.HandleDeviceSettingsException(ex, channel);
                else
                    logger.HandleDeviceSettingsException(ex, channel, settings);
                return fallback;
            }
        }

        /// <summary>
        /// PTZ reads and writes go by channel, so they reach the adapter of the channel's device. A
        /// failed read gives the result type's default and a failed write gives false, and the
        /// caller never sees the exception.
        /// </summary>
        public PTZControlSettings GetPtzControlSettings(Channel channel) => Run(channel, s => s.GetPtzControlSettings(channel));

        public bool SetPtzControlSettings(Channel channel, PTZControlSettings settings) => Run(channel, settings, s => s.SetPtzControlSettings(channel, settings));

        /// <summary>
        /// The void SDK call is wrapped in a lambda returning true only to fit Run's Func; the
        /// result is discarded, so a logged failure and a success look the same to the caller.
        /// </summary>
        public void SynchronizeDeviceTime(Device device) => Run(device, s => { s.SynchronizeDeviceTime(device); return true; });

        public NetworkSettings GetNetworkSettings(Device device) => Run(device, s => s.GetNetworkSettings(device));

        /// <summary>
        /// The network settings go into the log if the write fails; the same holds for every setter
        /// below that passes its settings to Run.
        /// </summary>
        public bool SetNetworkSettings(Device device, NetworkSettings settings) => Run(device, settings, s => s.SetNetworkSettings(device, settings));

        /// <summary>
        /// The device only picks which manufacturer's adapter answers, since IsNetworkError
        /// receives no device; a failure inside reads as false, the same as no network error.
        /// </summary>
        public bool IsNetworkError(Device device) => Run(device, s => s.IsNetworkError());

        public NetworkSettings GetDvripSettings(Device device) => Run(device, s => s.GetDvripSettings(device));

        public bool SetDvripSettings(Device device, NetworkSettings settings) => Run(device, settings, s => s.SetDvripSettings(device, settings));

        public NetworkSettings GetDdnsSettings(Device device) => Run(device, s => s.GetDdnsSettings(device));

        public bool SetDdnsSettings(Device device, NetworkSettings settings) => Run(device, settings, s => s.SetDdnsSettings(device, settings));

        public NetworkSettings GetAccessFilterSettings(Device device) => Run(device, s => s.GetAccessFilterSettings(device));

        public bool SetAccessFilterSettings(Device device, NetworkSettings settings) => Run(device, settings, s => s.SetAccessFilterSettings(device, settings));

        public NetworkSettings GetEmailSettings(Device device) => Run(device, s => s.GetEmailSettings(device));

        public bool SetEmailSettings(Device device, NetworkSettings settings) => Run(device, settings, s => s.SetEmailSettings(device, settings));

        /// <summary>
        /// An exception and a false result from the adapter both come back as false, so a failed
        /// test does not say which of the two happened.
        /// </summary>
        public bool SMTPEmailTest(Device device) => Run(device, s => s.SMTPEmailTest(device));

        public NetworkSettings GetMulticastSettings(Device device) => Run(device, s => s.GetMulticastSettings(device));

        public bool SetMulticastSettings(Device device, NetworkSettings settings) => Run(device, settings, s => s.SetMulticastSettings(device, settings));

        public VisualEffect GetImageSettings(Channel channel) => Run(channel, s => s.GetImageSettings(channel));

        public bool SetImageSettings(Channel channel, VisualEffect setting) => Run(channel, setting, s => s.SetImageSettings(channel, setting));

        public IvsSettings GetVideoLossSettings(Channel channel) => Run(channel, s => s.GetVideoLossSettings(channel));

        public bool SetVideoLossSettings(Channel channel, IvsSettings settings) => Run(channel, settings, s => s.SetVideoLossSettings(channel, settings));

        public IvsSettings GetCameraMaskingSettings(Channel channel) => Run(channel, s => s.GetCameraMaskingSettings(channel));

        public bool SetCameraMaskingSettings(Channel channel, IvsSettings settings) => Run(channel, settings, s => s.SetCameraMaskingSettings(channel, settings));

        public bool SetMotionDetectionSettings(Channel channel, IvsSettings settings) => Run(channel, settings, s => s.SetMotionDetectionSettings(channel, settings));

        public IvsSettings GetSmartAudioSettings(Channel channel) => Run(channel, s => s.GetSmartAudioSettings(channel));

        public bool SetSmartAudioSettings(Channel channel, IvsSettings settings) => Run(channel, settings, s => s.SetSmartAudioSettings(channel, settings));

        public IvsSettings GetSmartFacialSettings(Channel channel) => Run(channel, s => s.GetSmartFacialSettings(channel));

        public bool SetSmartFacialSettings(Channel channel, IvsSettings settings) => Run(channel, settings, s => s.SetSmartFacialSettings(channel, settings));

        /// <summary>
        /// alarmChannel goes to the adapter but not to the log; a failure is logged against the
        /// device alone.
        /// </summary>
        public AlarmItem GetAlarmSettings(Device device, int alarmChannel) => Run(device, s => s.GetAlarmSettings(device, alarmChannel));

        public bool SetAlarmSettings(Device device, AlarmItem alarmItem) => Run(device, alarmItem, s => s.SetAlarmSettings(device, alarmItem));

        /// <summary>
        /// Both alarm writes log the whole AlarmItem on failure.
        /// </summary>
        public bool SetAlarmName(Device device, AlarmItem alarmItem) => Run(device, alarmItem, s => s.SetAlarmName(device, alarmItem));

        public RecordingSettings GetRecordingPlanSettings(Channel channel) => Run(channel, s => s.GetRecordingPlanSettings(channel));

        public bool SetRecordingPlanSettings(Channel channel, RecordingSettings settings) => Run(channel, settings, s => s.SetRecordingPlanSettings(channel, settings));

        public RecordingSettings GetRecordingControlSettings(Channel channel) => Run(channel, s => s.GetRecordingControlSettings(channel));

        public bool SetRecordingControlSettings(Channel channel, RecordingSettings settings) => Run(channel, settings, s => s.SetRecordingControlSettings(channel, settings));

        public AccountSettings GetDeviceAccountSettings(Device device) => Run(device, s => s.GetDeviceAccountSettings(device));

        /// <summary>
        /// Account changes log the user or group being written; for the edits below only the new
        /// info goes to the log, while the old info goes to the adapter alone.
        /// </summary>
        public bool CreateNewUser(Device device, UserInfo userInfo) => Run(device, userInfo, s => s.CreateNewUser(device, userInfo));

        public bool EditUser(Device device, UserInfo oldUserInfo, UserInfo newUserInfo) => Run(device, newUserInfo, s => s.EditUser(device, oldUserInfo, newUserInfo));

        public bool EditUserPassword(Device device, UserInfo oldUserInfo, UserInfo newUserInfo) => Run(device, newUserInfo, s => s.EditUserPassword(device, oldUserInfo, newUserInfo));

        public bool DeleteUser(Device device, UserInfo userInfo) => Run(device, userInfo, s => s.DeleteUser(device, userInfo));

        public bool CreateNewUserGroup(Device device, GroupInfo groupInfo) => Run(device, groupInfo, s => s.CreateNewUserGroup(device, groupInfo));

        public bool EditUserGroup(Device device, GroupInfo oldGroupInfo, GroupInfo newGroupInfo) => Run(device, newGroupInfo, s => s.EditUserGroup(device, oldGroupInfo, newGroupInfo));

        public bool DeleteUserGroup(Device device, GroupInfo groupInfo) => Run(device, groupInfo, s => s.DeleteUserGroup(device, groupInfo));

        public EncoderDeviceSettings GetAudioVideoSettings(Channel channel) => Run(channel, s => s.GetAudioVideoSettings(channel));

        /// <summary>
        /// Takes settings as input but goes through the plain channel overload, so a failure is
        /// logged without them.
        /// </summary>
        public EncoderDeviceSettings GetAudioVideoCaps(Channel channel, EncoderDeviceSettings settings) => Run(channel, s => s.GetAudioVideoCaps(channel, settings));

        public bool SetAudioVideoSettings(Channel channel, EncoderDeviceSettings settings) => Run(channel, settings, s => s.SetAudioVideoSettings(channel, settings));

        public EncoderDeviceSettings GetPhotoSettings(Channel channel) => Run(channel, s => s.GetPhotoSettings(channel));

        public bool SetPhotoSettings(Channel channel, EncoderDeviceSettings encoderDeviceSettings) => Run(channel, encoderDeviceSettings, s => s.SetPhotoSettings(channel, encoderDeviceSettings));

        public EncoderDeviceSettings GetOverlapSettings(Channel channel) => Run(channel, s => s.GetOverlapSettings(channel));

        /// <summary>
        /// The one call returning DeviceSettingsResult; it passes Error as the fallback explicitly,
        /// since otherwise a failure would return the enum's default value.
        /// </summary>
        public DeviceSettingsResult SetOverlapSettings(Channel channel, EncoderDeviceSettings settings) => Run(channel, settings, s => s.SetOverlapSettings(channel, settings), DeviceSettingsResult.Error);

        public OverlaySettings GetOverlaySettings(Channel channel) => Run(channel, s => s.GetOverlaySettings(channel));

        public AbnormalitySettings GetStorageNonexistentSettings(Device device) => Run(device, s => s.GetStorageNonexistentSettings(device));

        public bool SetStorageNonexistentSettings(Device device, AbnormalitySettings settings) => Run(device, settings, s => s.SetStorageNonexistentSettings(device, settings));

        public AbnormalitySettings GetStorageLowSpaceSettings(Device device) => Run(device, s => s.GetStorageLowSpaceSettings(device));

        public bool SetStorageLowSpaceSettings(Device device, AbnormalitySettings settings) => Run(device, settings, s => s.SetStorageLowSpaceSettings(device, settings));

        public AbnormalitySettings GetStorageFailureSettings(Device device) => Run(device, s => s.GetStorageFailureSettings(device));

        public bool SetStorageFailureSettings(Device device, AbnormalitySettings settings) => Run(device, settings, s => s.SetStorageFailureSettings(device, settings));

        public AbnormalitySettings GetNetAbortSettings(Device device) => Run(device, s => s.GetNetAbortSettings(device));

        public bool SetNetAbortSettings(Device device, AbnormalitySettings settings) => Run(device, settings, s => s.SetNetAbortSettings(device, settings));

        public AbnormalitySettings GetIpConflictSettings(Device device) => Run(device, s => s.GetIpConflictSettings(device));

        public bool SetIpConflictSettings(Device device, AbnormalitySettings settings) => Run(device, settings, s => s.SetIpConflictSettings(device, settings));

        public DeviceMaintenanceSettings GetLocalConfigurationSettings(Device device) => Run(device, s => s.GetLocalConfigurationSettings(device));

        public bool SetLocalConfigurationSettings(Device device, DeviceMaintenanceSettings settings) => Run(device, settings, s => s.SetLocalConfigurationSettings(device, settings));

        public DeviceMaintenanceSettings GetHourDateSettings(Device device) => Run(device, s => s.GetHourDateSettings(device));

        public bool SetHourDateSettings(Device device, DeviceMaintenanceSettings settings) => Run(device, settings, s => s.SetHourDateSettings(device, settings));

        public DeviceMaintenanceSettings GetRs232Settings(Device device) => Run(device, s => s.GetRs232Settings(device));

        public bool SetRs232Settings(Device device, DeviceMaintenanceSettings settings) => Run(device, settings, s => s.SetRs232Settings(device, settings));

        public DeviceMaintenanceSettings GetSelfMaintenanceSettings(Device device) => Run(device, s => s.GetSelfMaintenanceSettings(device));

        public bool SetSelfMaintenanceSettings(Device device, DeviceMaintenanceSettings settings) => Run(device, settings, s => s.SetSelfMaintenanceSettings(device, settings));

        public DeviceMaintenanceSettings GetVersionSettings(Device device) => Run(device, s => s.GetVersionSettings(device));

        public DiskManagementSettings GetLocalDiskSettings(Device device) => Run(device, s => s.GetLocalDiskSettings(device));

        public DiskManagementSettings GetRemoteDiskSettings(Device device) => Run(device, s => s.GetRemoteDiskSettings(device));

        public bool SetRemoteDiskSettings(Device device, DiskManagementSettings settings) => Run(device, settings, s => s.SetRemoteDiskSettings(device, settings));

        public RemoteDeviceSettings GetRemoteDeviceSettings(Device device) => Run(device, s => s.GetRemoteDeviceSettings(device));

        /// <summary>
        /// The remote devices found arrive through RemoteDevicesChanged.
        /// </summary>
        public void GetRemoteDevices(Device device) => Run(device, s => { s.GetRemoteDevices(device); return true; });

        public bool SetRemoteDeviceSettings(Device device, RemoteDeviceSettings settings) => Run(device, settings, s => s.SetRemoteDeviceSettings(device, settings));

        /// <summary>
        /// A failure returns 0, which callers cannot tell from a 0 returned by the adapter.
        /// </summary>
        public int GetWebSettings(Device device) => Run(device, s => s.GetWebSettings(device));

        public IvsSettings GetMotionDetectionSettings(Channel channel) => Run(channel, s => s.GetMotionDetectionSettings(channel));

        /// <summary>
        /// The three disk calls pass diskNumber to the adapter only; a failure is logged with the
        /// device and returns false.
        /// </summary>
        public bool FormatDisk(Device device, int diskNumber) => Run(device, s => s.FormatDisk(device, diskNumber));

        public bool SetDiskReadWriteMode(Device device, int diskNumber) => Run(device, s => s.SetDiskReadWriteMode(device, diskNumber));

        public bool SetDiskReadOnlyMode(Device device, int diskNumber) => Run(device, s => s.SetDiskReadOnlyMode(device, diskNumber));

        /// <summary>
        /// Like every bool call here, false covers both a false result from the adapter and a
        /// logged exception.
        /// </summary>
        public bool RebootDevice(Device device) => Run(device, s => s.RebootDevice(device));
    }
}
