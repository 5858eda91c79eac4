/*
 * Keeps the Melnevel adapter's shared state and drives a device's connection life. The state is a
 * set of concurrent maps that tie device ids to SDK login ids and login ids back to devices, and
 * that link play ports, real-play and playback handles, videos and download handles to one
 * another. ConnectDevice runs ConnectDeviceSync on a task, which works under _connectDeviceLock:
 * it opens two logins, records them in the id maps, builds the channels, starts message listening
 * and raises the connect events. DisconnectDevice undoes this: it drops the map entries, the
 * tunnel port and the listener, then logs out the extra login before the main one. When the SDK
 * reports a dropped login, DisconnectEventCallback marks the device offline and runs the same
 * disconnect on a pool thread.
 */
using Autofac.Features.Indexed;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ValvoTec.Core;
using ValvoTec.Core.Enums;
using ValvoTec.Core.Events;
using ValvoTec.Core.Exceptions;
using ValvoTec.Core.Service;
using ValvoTec.Core.Utils;
using ValvoTec.MelnevelSDK.Structs;
using ValvoTec.MelnevelSDK.Wrapper;
using ValvoTec.MelnonexSDK;
using ValvoTec.Model;
using ValvoTec.Model.Devices;
using ValvoTec.Model.IVS.FaceDetection;
using ValvoTec.Model.LicensePlate;

namespace ValvoTec.MelnevelSDK
{
    /// <summary>
    /// The adapter's state, and the connection life of a device: login, the extra login for extra
    /// streams, and logout.
    /// </summary>
    public partial class MelnevelAdapter : ICameraSDK
    {
        private IIndex<ManufacturerType, IMessageAdapter> _messageAdapters;
        private IMessageAdapter _messageAdapter;
        private IViewManager _viewManager;
        private ICallazoUniqueAccountService _uniqueAccountService;
        private UniqueAccountConnectionStatus _uniqueAccountConnectionStatus;
        private IP2PSDK _p2pSDK;
        private CameraTaskQueue _cameraTaskQueue;
        private SystemSettings _systemSettings;
        private bool IsInitialized;

        // Keyed by device id: the main login id and the extra-stream login id.
        private ConcurrentDictionary<long, long> deviceSDKIdMap;
        /// <summary>
        /// These two maps are written together only after both logins succeed, and DisconnectDevice
        /// empties them. A device id present in deviceSDKIdMap is what ConnectDeviceSync and
        /// DisconnectDevice treat as connected.
        /// </summary>
        private ConcurrentDictionary<long, long> deviceExtraIdMap;
        // Keyed by main login id.
        private ConcurrentDictionary<long, Device> _connectedDevices;
        private ConcurrentDictionary<long, Timer> reconnectionTimerMap;
        private Dictionary<Device, Task> deviceTaskNameMap;
        private Dictionary<Device, Task<Device>> deviceTaskMap;

        private ConcurrentDictionary<IntPtr, long> windowHandlePlayPortMap;
        private ConcurrentDictionary<long, long> channelRealHandleMap;
        private ConcurrentDictionary<long, long> channelRealHandleExtraMap;
        private ConcurrentDictionary<long, List<long>> realHandlePlayPortMap;
        /// <summary>
        /// Holding these delegates in a field keeps them reachable for the garbage collector while
        /// the SDK may still call them.
        /// </summary>
        private ConcurrentDictionary<long, NetSDKClass.fRealDataCallBack> realDataCallbackMap;
        private ConcurrentDictionary<long, Action> _playPortVideoStartCallbackMap;
        private ConcurrentDictionary<long, List<Action>> _realPlayVideoStartCallbacksMap;

        private ConcurrentDictionary<long, List<LineProperties>> playPortToDrawLineMap;
        private ConcurrentDictionary<long, RectangleProperties> playPortToDrawRectangleMap;
        private ConcurrentDictionary<long, List<ITextRectangle>> playPortToMessageInfoMap;
        private ConcurrentDictionary<long, PlaySDKClass.DrawCallBack> portHandleDrawCallBackMap;
        private ConcurrentDictionary<long, FisheyeDrawingData> playPortToFisheyeDataMap;
        private ConcurrentDictionary<long, FISHEYE_OPTPARAM> portHandleFisheyeParams;
        private ConcurrentDictionary<long, Channel> portHandleFisheyeParamsFirstCall;
        private CustomLineCap BigArrowCap;
        private double _viewBoxWidth;
        private double _viewBoxHeight;

        private ConcurrentDictionary<Channel, long> channelPlaybackHandleMap;
        private ConcurrentDictionary<long, long> playbackHandlePlayPortMap;
        private ConcurrentDictionary<long, NetSDKClass.fRealDataCallBack> playbackDataCallbackMap;
        private ConcurrentDictionary<long, bool> playbackHandleIsPlayingMap;
        private ConcurrentDictionary<long, Action<DateTime>> actionUpdateTimeCallbackMap;
        private ConcurrentDictionary<long, bool> startedExternalPlayback;
        private Timer _updatePlaybackTimeTimer;
        private Timer _timer;

        private ConcurrentDictionary<Video, int> _alarmRecordingPlayPortMap;
        private ConcurrentDictionary<long, Video> _videoRecordingMap;
        private ConcurrentDictionary<Video, StreamType> _videoRecordingTypeMap;
        private ConcurrentDictionary<long, Video> _playPortToVideoMap;
        private ConcurrentDictionary<Video, IntPtr> _videoToRealMap;
        private ConcurrentDictionary<long, Action> _videoEndCallbackMap;
        private ConcurrentDictionary<long, PlaySDKClass.FileCallBack> _fileEndCallbackMap;
        private ConcurrentDictionary<long, PlaySDKClass.DisplayCallBack> _videoPlaybackCallback;
        private Dictionary<IntPtr, Video> _downloadingHandleToVideoMap;

        private ConcurrentDictionary<IntPtr, LPREvent> _downloadHandleToLPREvent;
        private ConcurrentDictionary<IntPtr, FaceDetectionEvent> _downloadHandleToFaceDetectionEvent;

        private ConcurrentDictionary<long, int> p2pPortDictionary;
        private long _httpWebTunnelDeviceId;
        private int _httpWebTunnelDevicePort;
        private long _sdkWebTunnelDeviceId;
        private int _sdkWebTunnelDevicePort;

        private ConcurrentDictionary<long, PtzTour> ptzPlayingTour;
        private ConcurrentDictionary<long, Timer> ptzPlayingTourTimer;
        private bool _isMouseSimulatorActivated;
        private bool _is3DPositionActivated;
        private long _currentTalkHandle;

        // Delegates handed to the SDK, kept here so the garbage collector does not free them.
        private NetSDKClass.fDisConnect _disconnectCallback;
        private NetSDKClass.fDownLoadPosCallBack _downloadCallback;
        private NetSDKClass.fDownLoadPosCallBack _lprDownloadCallback;
        private NetSDKClass.fDownLoadPosCallBack _faceDetectionDownloadCallback;
        private NetSDKClass.fRealDataCallBack _faceDetectionDataCallback;
        private NetSDKClass.pfAudioDataCallBack _audioCallback;

        /// <summary>
        /// DeviceConnected is raised for a successful login, a failed one (AuthError), a disconnect
        /// and a lost connection. DeviceStatusChanged is raised only for a successful login with
        /// fireEvent and for a lost connection.
        /// </summary>
        public event EventHandler<DevicesChangedEventArgs> DeviceConnected;
        public event EventHandler<DevicesChangedEventArgs> DeviceStatusChanged;

        /// <summary>
        /// StartNew is given the token, so a token cancelled before the task starts leaves the task
        /// cancelled without calling ConnectDeviceSync. Events are always raised on this path.
        /// </summary>
        public Task<Device> ConnectDevice(Device device, string username, string password, CancellationToken cancellationToken = default, bool shouldSave = true)
        {
            return Task.Factory.StartNew(() => ConnectDeviceSync(device, username, password, cancellationToken, shouldSave, true), cancellationToken);
        }

        public async Task<List<Device>> ConnectAllAsync(List<Device> deviceList, CancellationToken cancellationToken)
        {
            // All tasks start at once, but _connectDeviceLock lets only one login run at a time.
            // The result keeps the order of deviceList, and a cancelled task makes the await
            // throw.
            return (await Task.WhenAll(deviceList.Select(device => ConnectDevice(device, device.UserName, device.Password, cancellationToken)))).ToList();
        }

        /// <summary>
        /// Logs in twice, once for the main stream and once for the extra stream. A failed login
        /// leaves the device out of the maps with the reason in its status, and does not throw.
        /// </summary>
        private Device ConnectDeviceSync(Device device, string username, string password, CancellationToken cancellationToken, bool shouldSave, bool fireEvent)
        {
            // The lock serializes every connect on this adapter, so a second call for the same
            // device waits and then returns at the check below without a second login.
            lock (_connectDeviceLock)
            {
                // Returns with the status untouched, not even set to Pending, when the device is
                // already logged in or the caller has cancelled.
                if (deviceSDKIdMap.ContainsKey(device.Id) || cancellationToken.IsCancellationRequested)
                {
                    return device;
                }
                device.ConnectionStatus = DeviceConnectionStatus.Pending;
                string address = device.Address;
                ushort port = (ushort)device.Port;
                // P2P devices (cloud devices with only their serial number) are reached through a local tunnel port to the device's SDK port.
                if (device.IsCallazoCloudEnabled && (string.IsNullOrEmpty(device.Address) || device.Address == device.SerialNumber))
                {
                    device.CurrentConnectionType = ConnectionType.P2P;
                }
                if (device.CurrentConnectionType == ConnectionType.P2P)
                {
                    // The login goes to the local machine. AddSDKPort gets the device's own port
                    // as its target and returns the local port to log in to.
                    address = "127.0.0.1";
                    port = (ushort)_p2pSDK.AddSDKPort(device.Id, device.SerialNumber, (ushort)device.Port, 0);
                }

                H264_DVR_DEVICEINFO deviceInfo = new H264_DVR_DEVICEINFO();
                long loginId = NetSDKClass.H264_DVR_Login(address, port, username, password, ref deviceInfo, out int error);
                // The second login is tried only if the first succeeded, so extraId is 0 whenever
                // either failed and one check covers both. error then holds the code of whichever
                // login failed.
                long extraId = loginId == 0 ? 0 : NetSDKClass.H264_DVR_Login(address, port, username, password, ref deviceInfo, out error);
                if (extraId == 0)
                {
                    DeviceException exception = HandleDeviceError(device);
                    // When only the extra login failed, the main one is logged out, so no login
                    // stays open without a map entry.
                    if (loginId != 0)
                    {
                        NetSDKClass.H264_DVR_Logout(loginId);
                    }
                    // For example, error H264_DVR_PASSWORD_NOT_VALID gives WrongPassword; any code
                    // other than the two checked gives OfflineMainConnectionFailed.
                    device.ConnectionStatus = error == (int)SDK_RET_CODE.H264_DVR_PASSWORD_NOT_VALID ? DeviceConnectionStatus.WrongPassword
                        : error == (int)SDK_RET_CODE.H264_DVR_LOGIN_USER_NOEXIST ? DeviceConnectionStatus.UserNotExist
                        : DeviceConnectionStatus.OfflineMainConnectionFailed;
                    logger.Error(exception, "Login failed for device {0}:{1}, error {2}", device.Id, device.Name, error);
                    if (fireEvent)
                    {
                        OnDeviceConnected(new DevicesChangedEventArgs(device, DataOperationType.AuthError));
                    }
                    return device;
                }

                deviceSDKIdMap[device.Id] = loginId;
                deviceExtraIdMap[device.Id] = extraId;
                _connectedDevices[loginId] = device;
                // byChanNum and iDigChannel are added: 4 and 8 give 12 video inputs, and
                // CreateDeviceChannels builds that many channels.
                device.VideoInputs = deviceInfo.byChanNum + deviceInfo.iDigChannel;
                device.AlarmInputs = deviceInfo.byAlarmInPortNum;
                device.AlarmOutputs = deviceInfo.byAlarmOutPortNum;
                CreateDeviceChannels(device, device.VideoInputs.Value);
                // The listener is keyed by the main login id as an IntPtr; DisconnectDevice stops
                // it with the same value.
                _messageAdapter.StartListenMessages(new IntPtr(loginId), device);
                device.ConnectionStatus = DeviceConnectionStatus.Connected;
                logger.Debug("Connected to device {0}, total tracked devices: {1}", device.Name, _connectedDevices.Count);
                if (fireEvent)
                {
                    OnDeviceConnected(new DevicesChangedEventArgs(device, DataOperationType.Connected));
                    OnDeviceStatusChanged(new DevicesChangedEventArgs(device, DataOperationType.Connected));
                }
                return device;
            }
        }

        /// <summary>
        /// Runs DisconnectDevice on a task; the result is null when the device was not connected.
        /// </summary>
        public Task<Device> DisconnectDeviceAsync(Device device, bool isSync = false)
        {
            return Task.Factory.StartNew(() => DisconnectDevice(device, isSync));
        }

        /// <summary>
        /// With no list, every connected device is disconnected.
        /// </summary>
        public async Task<List<Device>> DisconnectAllAsync(List<Device> deviceList = null)
        {
            // With no list, a snapshot of the connected devices is taken, so entries removed
            // during the disconnects do not disturb the enumeration.
            List<Device> disconnectList = deviceList ?? _connectedDevices.Values.ToList();
            await Task.WhenAll(disconnectList.Select(device => DisconnectDeviceAsync(device)));
            return disconnectList;
        }

        /// <summary>
        /// Returns null when the device was not connected. isSync leaves the status untouched.
        /// </summary>
        public Device DisconnectDevice(Device device, bool isSync = false, bool isConnectionLost = false)
        {
            // Removing the id first makes each disconnect happen once: a concurrent or repeated
            // call finds no entry and returns null. This method does not take _connectDeviceLock.
            if (!deviceSDKIdMap.TryRemove(device.Id, out long loginId))
            {
                return null;
            }
            _connectedDevices.Remove(loginId);
            // The tunnel port is deleted for every device, whether or not it connected through
            // P2P.
            _p2pSDK.DeleteSDKPort(device.Id);
            _messageAdapter.StopListenMessages(new IntPtr(loginId));
            if (deviceExtraIdMap.TryRemove(device.Id, out long extraId))
            {
                NetSDKClass.H264_DVR_Logout(extraId);
            }
            NetSDKClass.H264_DVR_Logout(loginId);
            // DisconnectEventCallback passes true after setting Offline itself.
            if (!isSync)
            {
                device.ConnectionStatus = DeviceConnectionStatus.Offline;
            }
            // Alarm flags are cleared so a later reconnect starts with no channel marked
            // triggered.
            device.Channels?.ForEach(channel => channel.IsAlarmTriggered = false);
            logger.Debug("Disconnected from device {0}, total tracked devices: {1}", device.Name, _connectedDevices.Count);
            // Unlike a connect, this event is always raised; isConnectionLost picks ConnectionLost
            // over Disconnect.
            OnDeviceConnected(new DevicesChangedEventArgs(device, isConnectionLost ? DataOperationType.ConnectionLost : DataOperationType.Disconnect));
            return device;
        }

        /// <summary>
        /// Called by the SDK when a login's connection drops; the device is marked offline and
        /// logged out.
        /// </summary>
        private void DisconnectEventCallback(long lLoginID, IntPtr pchDVRIP, long nDVRPort, long dwUser)
        {
            // Only main login ids are keys in _connectedDevices, so a dropped extra login finds no
            // device and is only logged.
            if (_connectedDevices.TryGetValue(lLoginID, out Device device))
            {
                device.ConnectionStatus = DeviceConnectionStatus.Offline;
                OnDeviceStatusChanged(new DevicesChangedEventArgs(device, DataOperationType.ConnectionLost));
                // DisconnectDevice runs on a pool thread, so the SDK's callback returns without
                // waiting for the logouts. isSync keeps the Offline status set above.
                Task.Run(() => DisconnectDevice(device, true, true));
            }
            logger.Error("Lost connection to login {0}", lLoginID);
        }

        private void FaceDetectionDownloadCallback(long lPlayHandle, long lTotalSize, long lDownLoadSize, long dwUser)
        {
        }

        private int FaceDetectionDataCallback(long lRealHandle, long dwDataType, IntPtr pBuffer, long dwBufSize, long dwUser)
        {
            return 0;
        }

        protected virtual void OnDeviceConnected(DevicesChangedEventArgs e)
        {
            DeviceConnected?.Invoke(this, e);
        }

        protected virtual void OnDeviceStatusChanged(DevicesChangedEventArgs e)
        {
            DeviceStatusChanged?.Invoke(this, e);
        }
    }
}
