/*
 * Connects Melnonex devices and serves calls that need a live login. ConnectDevice hands out one
 * task per device from deviceTaskMap. Its ConnectDeviceSync logs in either through
 * ConnectAutoRegister or by address, using a local tunnel for cloud devices known only by serial
 * number. It then stores the login in deviceSDKIdMap, deviceExtraIdMap and _connectedDevices, adds
 * a DeviceTaskQueue, and checks the device with ModifyDevice before marking it Connected and
 * starting message listening. The other methods find the login through deviceSDKIdMap and give
 * false, an empty list or an exception when it is missing. Recordings keep their real-play handle
 * in _videoToRealMap from StartChannelRecording to StopChannelRecording, and the auto-register
 * list is changed only under a lock on itself.
 */
using NetSDKCS;
using NLog;
using ValvoTec.Core;
using ValvoTec.Core.Enums;
using ValvoTec.Core.Events;
using ValvoTec.Core.Exceptions;
using ValvoTec.Core.Logging;
using ValvoTec.Core.Logs;
using ValvoTec.MelnonexSDK.Structs;
using ValvoTec.MelnonexSDK.Wrapper;
using ValvoTec.Model;
using ValvoTec.Model.Devices;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Device = ValvoTec.Model.Devices.Device;

namespace ValvoTec.MelnonexSDK
{
    public partial class MelnonexAdapter : ICameraSDK
    {
        // Talk encoding: bits per sample and packet period in milliseconds.
        private const int AudioBit = 16;
        private const int PacketPeriod = 25;

        public event EventHandler<DevicesChangedEventArgs> DeviceConnected;
        public event EventHandler<DevicesChangedEventArgs> DeviceStatusChanged;

        /// <summary>
        /// Public entry for address logins: isAutoRegisterDevice is false and events are raised.
        /// </summary>
        public Task<Device> ConnectDevice(Device device, string username, string password, CancellationToken cancellationToken, bool shouldSave = true)
        {
            return ConnectDevice(device, username, password, cancellationToken, shouldSave, isAutoRegisterDevice: false);
        }

        /// <summary>
        /// One connect task runs per device at a time, like SyncDevice; a second call while it
        /// runs gets the same task.
        /// </summary>
        private Task<Device> ConnectDevice(Device device, string username, string password, CancellationToken cancellationToken,
            bool shouldSave = true, bool isAutoRegisterDevice = false, bool readOnly = false, bool fireEvent = true)
        {
            Task<Device> task;
            // The lookup and the add happen under one lock, so two callers cannot both create a
            // task for the same device.
            lock (_connectLock)
            {
                if (!deviceTaskMap.TryGetValue(device, out task))
                {
                    // From this overload isSync is always false, so a device that is already
                    // logged in comes back at once instead of being reconnected.
                    task = new Task<Device>(() => { return ConnectDeviceSync(device, username, password, cancellationToken, isAutoRegisterDevice, false, fireEvent); }, cancellationToken);
                    deviceTaskMap.TryAdd(device, task);
                    // Start only schedules the task, so the lock is held for the lookup and add,
                    // not for the login.
                    task.Start();
                }
            }

            // A caller that finds a running task gets it as is; its own username, password and
            // token are not used.
            return task;
        }

        /// <summary>
        /// Logs in (through ConnectAutoRegister for a registered device, by address otherwise),
        /// keeps the login handles and runs ModifyDevice. A failed login leaves the status the
        /// SDK error maps to in ConnectionStatusMap.
        /// </summary>
        private Device ConnectDeviceSync(Device device, string username, string password, CancellationToken cancellationToken,
            bool isAutoRegisterDevice, bool isSync, bool fireEvent = true)
        {
            // The finally below removes the device's task entry on every exit, including a
            // cancellation or an exception, so the next ConnectDevice starts a fresh task.
            try
            {
                _logLevelManager.Log(LogArea.MelnonexAdapter, LogLevel.Debug, $"#{device.Name}|{device.AddressPortOrSerialNumber}# ConnectDeviceSync called for device");

                // With isSync the existing login is disconnected and waited for before logging in
                // again.
                if (deviceSDKIdMap.TryGetValue(device.Id, out IntPtr oldLogin))
                {
                    if (!isSync)
                    {
                        return device;
                    }
                    DisconnectDeviceAsyncs(device, true).Wait();
                }

                // Cancellation throws OperationCanceledException before the status is set to
                // Pending, so the device keeps its old status.
                cancellationToken.ThrowIfCancellationRequested();
                device.ConnectionStatus = DeviceConnectionStatus.Pending;

                NET_DEVICEINFO_Ex deviceInfo = new NET_DEVICEINFO_Ex();
                NET_DEVICEINFO_Ex extraInfo = new NET_DEVICEINFO_Ex();
                int error = 0;
                IntPtr loginID = IntPtr.Zero;
                IntPtr extraLogin = IntPtr.Zero;

                if (isAutoRegisterDevice)
                {
                    // ConnectAutoRegister fills both logins, the device info and the error through
                    // ref.
                    ConnectAutoRegister(device, username, password, ref deviceInfo, ref extraInfo, ref error, ref loginID, ref extraLogin);
                }
                else
                {
                    // A cloud device with an address is reached by it; one with only its serial number through a
                    // local tunnel port to its SDK port, which the disconnect deletes.
                    var p2p = device.IsCallazoCloudEnabled && (string.IsNullOrEmpty(device.Address) || device.Address == device.SerialNumber);
                    // The type is set on every call, so a device that gains an address goes back
                    // to IP.
                    device.CurrentConnectionType = p2p ? ConnectionType.P2P : ConnectionType.IP;
                    string address = p2p ? "127.0.0.1" : device.Address;
                    ushort port = p2p ? (ushort)_p2pSDK.AddSDKPort(device.Id, device.SerialNumber, (ushort)device.Port, 0) : (ushort)device.Port;
                    // CompatibilityMode selects the plain Login; otherwise
                    // LoginWithHighLevelSecurity is used, both over TCP.
                    if (device.CompatibilityMode)
                    {
                        loginID = NetSDKClass.Login(address, port, username, password,
                            EM_LOGIN_SPAC_CAP_TYPE.TCP, IntPtr.Zero, ref deviceInfo, ref error);
                    }
                    else
                    {
                        loginID = NetSDKClass.LoginWithHighLevelSecurity(address, port, username, password,
                            EM_LOGIN_SPAC_CAP_TYPE.TCP, IntPtr.Zero, ref deviceInfo, ref error);
                    }
                    if (loginID != IntPtr.Zero)
                    {
                        // An address login uses the main login as the extra one too, so
                        // deviceExtraIdMap holds the same handle.
                        extraLogin = loginID;
                    }
                }

                if (loginID == IntPtr.Zero)
                {
                    var exception = HandleDeviceError(device);
                    // An error code missing from ConnectionStatusMap gives Offline. A code mapped
                    // to WrongPassword or UserNotExist is raised below as AuthError, and any other
                    // status as Offline.
                    device.ConnectionStatus = ConnectionStatusMap.TryGetValue(error, out var status) ? status : DeviceConnectionStatus.Offline;
                    logger.Error("Login failed for device {0}. Login error {1}. Message: {2}. Error code: {3}.", device.Name, error, exception.Message, exception.ErrorCode);
                    if (fireEvent)
                    {
                        OnDeviceConnected(this, new DevicesChangedEventArgs(device,
                            device.ConnectionStatus == DeviceConnectionStatus.WrongPassword || device.ConnectionStatus == DeviceConnectionStatus.UserNotExist
                                ? DataOperationType.AuthError : DataOperationType.Offline));
                    }
                    return device;
                }

                // The maps are filled before ModifyDevice, so this login is already in them when
                // ModifyDevice runs and when the disconnect below is called on its failure.
                deviceSDKIdMap[device.Id] = loginID;
                deviceExtraIdMap[device.Id] = extraLogin;
                _connectedDevices[loginID] = device;
                // TryAdd keeps the queue a device already has from an earlier connection.
                deviceQueueMap.TryAdd(device, new DeviceTaskQueue());

                // A false from ModifyDevice is reported as SerialNumberMismatch, after
                // DisconnectDeviceAsyncs has been waited for.
                if (!ModifyDevice(device, deviceInfo, isSync))
                {
                    DisconnectDeviceAsyncs(device, true).Wait();
                    // Set after the disconnect has finished, so Offline is the status left behind.
                    device.ConnectionStatus = DeviceConnectionStatus.Offline;
                    if (fireEvent)
                    {
                        OnDeviceConnected(this, new DevicesChangedEventArgs(device, DataOperationType.SerialNumberMismatch));
                    }
                    return device;
                }

                device.ConnectionStatus = DeviceConnectionStatus.Connected;
                _messageAdapter.StartListenMessages(loginID, device);

                logger.Debug("Connected to Device {0}, total tracked devices: {1}", device.Name, _connectedDevices.Count);
                if (fireEvent)
                {
                    OnDeviceConnected(this, new DevicesChangedEventArgs(device, DataOperationType.Connected));
                }
                return device;
            }
            finally
            {
                deviceTaskMap.TryRemove(device, out _);
            }
        }

        public async Task<List<Device>> ConnectAllAsync(List<Device> deviceList, CancellationToken cancellationToken)
        {
            // Each device uses its own stored credentials; every task is created before any is
            // awaited.
            var tasks = deviceList.Select(device => ConnectDevice(device, device.UserName, device.Password, cancellationToken, true)).ToList();
            return (await Task.WhenAll(tasks)).ToList();
        }

        public void SetAdjustedVolume(IntPtr handle, int volume)
        {
            SetVolume(handle, volume);
        }

        public bool SetupChannelName(Channel channel, string newChannelName)
        {
            channel.Name = newChannelName;
            return SetupChannelName(channel);
        }

        public void UpdateAlarmOut(Device device)
        {
            // Null counts are passed as 0; UpdateAlarmInputAttributesAsync does the same work on a
            // pool thread.
            UpdateAlarmOutputAndInputLists(device, device.AlarmInputs ?? 0, device.AlarmOutputs ?? 0);
        }

        public Task UpdateAlarmInputAttributesAsync(Device device)
        {
            return Task.Run(() => UpdateAlarmOutputAndInputLists(device, device.AlarmInputs ?? 0, device.AlarmOutputs ?? 0));
        }

        /// <summary>
        /// Switches one alarm output of the device on or off; the channel's State follows on
        /// success.
        /// </summary>
        public bool SetAlarmOut(AlarmChannel alarmChannel, bool isTrigger)
        {
            if (!deviceSDKIdMap.TryGetValue(alarmChannel.Device.Id, out IntPtr loginId))
            {
                return false;
            }

            // dwSize carries the struct's size; nAction is 1 to switch the output on and 0 to
            // switch it off, from isTrigger.
            var param = new ALARMCTRL_PARAM
            {
                dwSize = (uint)Marshal.SizeOf(typeof(ALARMCTRL_PARAM)),
                nAlarmNo = alarmChannel.Number,
                nAction = isTrigger ? 1 : 0
            };
            // ControlDevice takes a pointer, so the struct is copied to unmanaged memory and freed
            // in finally whatever the result.
            IntPtr ptr = Marshal.AllocHGlobal(Marshal.SizeOf(param));
            try
            {
                Marshal.StructureToPtr(param, ptr, false);
                if (!NETClient.ControlDevice(loginId, EM_CtrlType.TRIGGER_ALARM_OUT, ptr, NetSDK.SDKInvokeWaitTime))
                {
                    var ex = HandleDeviceError(alarmChannel.Device);
                    logger.Error("SetAlarmOut failed for device {0}, output {1}. Message: {2}. Error code: {3}.", alarmChannel.Device.Name, alarmChannel.Number, ex.Message, ex.ErrorCode);
                    return false;
                }
                // State changes only after the device accepted the command.
                alarmChannel.State = isTrigger;
                return true;
            }
            finally
            {
                Marshal.FreeHGlobal(ptr);
            }
        }

        public Task StartAlarmRecording(Video video, StreamType streamType)
        {
            // StreamType must be set before StartChannelRecording, which reads it to choose the
            // real-play type.
            video.StreamType = streamType;
            return StartChannelRecording(video);
        }

        public async Task StopAlarmRecording(Video video)
        {
            await StopChannelRecording(video);
        }

        /// <summary>
        /// Opens a stream of the video's channel without a window and saves it to VideoSrc until
        /// StopChannelRecording.
        /// </summary>
        public Task StartChannelRecording(Video video)
        {
            return Task.Run(() =>
            {
                var channel = video.Channel;
                // A device without a login throws a DeviceException carrying its connection status
                // as the message.
                if (!deviceSDKIdMap.TryGetValue(channel.Device.Id, out IntPtr loginId))
                {
                    throw new DeviceException(channel.Device.ConnectionStatus.ToString());
                }

                // The real-play type comes from video.StreamType through ToRealType.
                IntPtr realHandle = NETClient.RealPlay(loginId, channel.Number, IntPtr.Zero, ToRealType(video.StreamType));
                if (realHandle == IntPtr.Zero)
                {
                    throw HandleDeviceError(channel.Device);
                }
                // If saving cannot start, HandleDeviceError runs before StopRealPlay, so no later
                // SDK call comes between the failure and it; the opened stream is closed before
                // the throw.
                if (!NETClient.SaveRealData(realHandle, video.VideoSrc))
                {
                    var ex = HandleDeviceError(channel.Device);
                    NETClient.StopRealPlay(realHandle);
                    throw ex;
                }

                // This entry is what StopChannelRecording and TakeSnapshotRecording look up by
                // video.
                _videoToRealMap[video] = realHandle;
                // Start and end times come from the device clock, not the local one.
                video.StartDateTime = GetDeviceTime(channel.Device);
                video.IsRecording = true;
            });
        }

        public Task<bool> StopChannelRecording(Video video)
        {
            return Task.Run(() =>
            {
                // Removing the entry first makes a second stop for the same video return false.
                if (!_videoToRealMap.TryRemove(video, out IntPtr realHandle))
                {
                    return false;
                }

                // Only the result of stopping the save is returned; the video is marked finished
                // and its end time set even when that fails.
                bool stopped = NETClient.StopSaveRealData(realHandle);
                NETClient.StopRealPlay(realHandle);
                video.IsRecording = false;
                video.IsDownloadComplete = true;
                video.EndDateTime = GetDeviceTime(video.Channel.Device);
                return stopped;
            });
        }

        /// <summary>
        /// Saves the current picture of a recording's stream to PhotoSrc.
        /// </summary>
        public bool TakeSnapshotRecording(Video video)
        {
            // False when the video has no recording stream or the capture fails.
            return _videoToRealMap.TryGetValue(video, out IntPtr realHandle)
                && NetSDKClass.CLIENT_CapturePictureEx(realHandle, video.PhotoSrc, 1);
        }

        /// <summary>
        /// Reads the device log between two dates; deviceLogType picks the log of the device.
        /// </summary>
        public List<DeviceLogItem> GetDeviceLogByDate(Device device, DateTime startDate, DateTime endDate, DeviceLogType deviceLogType)
        {
            var items = new List<DeviceLogItem>();
            if (!deviceSDKIdMap.TryGetValue(device.Id, out IntPtr loginId))
            {
                return items;
            }

            // At most 1024 entries are asked for, numbers 0 to 1023; later entries are not
            // requested.
            const int maxLogs = 1024;
            var param = new QUERY_DEVICE_LOG_PARAM
            {
                emLogType = (int)deviceLogType,
                stuStartTime = NET_TIME.FromDateTime(startDate),
                stuEndTime = NET_TIME.FromDateTime(endDate),
                nStartNum = 0,
                nEndNum = maxLogs - 1
            };
            // The buffer holds 1024 NET_DEVICE_LOG_ITEM_EX records and is freed in finally on
            // every path.
            int size = Marshal.SizeOf(typeof(NET_DEVICE_LOG_ITEM_EX)) * maxLogs;
            IntPtr buffer = Marshal.AllocHGlobal(size);
            try
            {
                int count = 0;
                // count receives how many records the SDK wrote; only that many are read back.
                if (!NetSDKClass.CLIENT_QueryDeviceLog(loginId, ref param, buffer, size, ref count, NetSDK.DefaultQueryWaitTime))
                {
                    var ex = HandleDeviceError(device);
                    logger.Error("GetDeviceLogByDate failed for device {0}. Message: {1}. Error code: {2}.", device.Name, ex.Message, ex.ErrorCode);
                    return items;
                }

                foreach (var log in PtrToDeviceLogList(buffer, count))
                {
                    items.Add(new DeviceLogItem
                    {
                        Time = log.stuOperateTime.ToDateTime(),
                        User = log.szOperator,
                        Type = log.szOperation,
                        Detail = log.szLogContext
                    });
                }
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
            return items;
        }

        /// <summary>
        /// Melnonex devices report upgrades through UpgradeCallback; there is no separate check.
        /// </summary>
        public bool GetFirmwareVerification()
        {
            return true;
        }

        public void UpdateAutoRegisterDeviceList(List<Device> deviceList)
        {
            // Both overloads lock the list itself, so a replace and a single update never
            // interleave.
            lock (_autoRegisterDevices)
            {
                _autoRegisterDevices.Clear();
                _autoRegisterDevices.AddRange(deviceList);
            }
        }

        public void UpdateAutoRegisterDeviceList(Device device)
        {
            lock (_autoRegisterDevices)
            {
                // Entries with the same Id and RegisterID are removed before the add, so the list
                // keeps one entry for that pair, the newest.
                _autoRegisterDevices.RemoveAll(d => d.Id == device.Id && d.RegisterID == device.RegisterID);
                _autoRegisterDevices.Add(device);
            }
        }

        /// <summary>
        /// The product type of the device from its system attributes, "Unknown" when it cannot be
        /// read.
        /// </summary>
        private string GetDeviceType(Device device)
        {
            DHDEV_SYSTEM_ATTR_CFG systemConfig = GetDeviceSystemAttribute(device);
            // The bytes are read as ASCII with trailing NULs trimmed; a null array gives an empty
            // string and so "Unknown".
            string productType = systemConfig.szDevType != null ? Encoding.ASCII.GetString(systemConfig.szDevType).TrimEnd('\0') : "";
            return string.IsNullOrWhiteSpace(productType) ? "Unknown" : productType;
        }

        /// <summary>
        /// Matches on a prefix of the upper-cased model name; with no match the result is the
        /// default DeviceType value.
        /// </summary>
        private DeviceType GetDeviceTypeByModel(string name)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                return DeviceType.Unknown;
            }
            // The name is upper-cased but keys are not, so only upper-case keys can match: "abc-1"
            // matches a key "ABC". When two keys are both prefixes, the first in the dictionary's
            // enumeration wins.
            return ModelDeviceTypesDictionary.FirstOrDefault(q => name.ToUpper().StartsWith(q.Key)).Value;
        }

        /// <summary>
        /// Clears the 32-byte name slot of every channel index being renamed, so a shorter new
        /// name leaves no bytes of the old one behind.
        /// </summary>
        private void replaceChannelsNameInArray(ref byte[] channelsNames, Dictionary<int, string> indexAlteration)
        {
            foreach (var index in indexAlteration.Keys)
            {
                // Example: a 96-byte array holds three slots. Index 2 clears bytes 64 to 95, while
                // index 3 would need 128 bytes and is skipped. The names in indexAlteration are
                // not written here.
                if ((index + 1) * 32 <= channelsNames.Length)
                {
                    Array.Clear(channelsNames, index * 32, 32);
                }
            }
        }
    }
}
