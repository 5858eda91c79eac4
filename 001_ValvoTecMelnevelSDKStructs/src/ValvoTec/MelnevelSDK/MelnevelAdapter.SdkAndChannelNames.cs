/*
 * Adapts a native DVR network SDK and its play library to ICameraSDK. It covers error translation,
 * SDK start-up and tear-down, and reading and writing channel names. Native failures are read from
 * the SDK's last-error functions and returned as DeviceException. When a device is reported with
 * error code -11611, it is also marked Offline. Channel names move between the device and the
 * local model as a block of 64 slots of 64 characters each. QueryChannelsName reads that block,
 * SetupChannelName rewrites it, and the SetChannelsLocalName overloads copy names onto Channel
 * objects, creating missing channels and raising NeedToSave. The constructor builds the shared
 * concurrent maps and the native callback delegates that the rest of the class works through.
 */
using Autofac.Features.Indexed;
using MoreLinq;
using Newtonsoft.Json;
using NLog;
using ValvoTec.Core;
using ValvoTec.Core.Enums;
using ValvoTec.Core.Events;
using ValvoTec.Core.Exceptions;
using ValvoTec.Core.Logs;
using ValvoTec.Core.Service;
using ValvoTec.MelnevelSDK.Structs;
using ValvoTec.MelnonexSDK;
using ValvoTec.MelnevelSDK.Wrapper;
using ValvoTec.Model;
using ValvoTec.Model.Devices;
using ValvoTec.Model.IVS.FaceDetection;
using ValvoTec.Model.LicensePlate;
using ValvoTec.Model.Settings;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;

namespace ValvoTec.MelnevelSDK
{
    public partial class MelnevelAdapter : ICameraSDK
    {

        /// <summary>
        /// Reads the play library's last error for this port and wraps its message and code in a
        /// DeviceException. It returns the exception rather than throwing it, so the caller decides
        /// whether to throw or only log.
        /// </summary>
        private DeviceException HandlePlayError(long playPort)
        {
            var errorCode = PlaySDKClass.H264_PLAY_GetLastError(playPort);
            return new DeviceException(
                MelnevelSDK.Wrapper.PlaySDKErrorClass.GetErrorMessage(errorCode),
                errorCode
            );
        }

        /// <summary>
        /// Reads whatever error the network SDK last recorded, turns it into text and returns both
        /// as a DeviceException, so it belongs straight after the failing SDK call. When a device
        /// is passed and the code is -11611, it also changes the model: the device becomes Offline
        /// and every channel's IsAlarmTriggered is cleared.
        /// </summary>
        private DeviceException HandleDeviceError(Device device = null)
        {
            long errorCode = NetSDKClass.H264_DVR_GetLastError();
            string error = NetSDKErrorClass.GetLastError(errorCode);

            if (device != null && errorCode == -11611)
            {
                device.ConnectionStatus = DeviceConnectionStatus.Offline;

                // The channel list is touched only when it exists and has entries, so a device
                // without channels is only marked Offline.
                if (device.Channels != null && device.Channels.Count > 0)
                {
                    device.Channels.ForEach(channel => channel.IsAlarmTriggered = false);
                }
            }

            return new DeviceException(error, (int)errorCode);
        }

        /// <summary>
        /// Only logs and does not throw. It passes channel.Device to HandleDeviceError so the
        /// offline handling applies, and it dereferences channel.Device for its name, so the
        /// channel must have a device.
        /// </summary>
        private void HandleGetMediaError(Channel channel, string methodName)
        {
            DeviceException exception = HandleDeviceError(channel.Device);
            logger.Error("{0} failed: {1} - {2}  Error code: {3}", methodName, channel.Device.Name, channel.Number, exception.ErrorCode);
            logger.Error(exception.Message);
        }

        /// <summary>
        /// Builds debug text from every public field of item, one field per line, each line opened
        /// by a newline plus four spaces per indent level. Int32[] and Byte[] values are joined
        /// with spaces, and any other value uses its ToString. The switch tests the runtime type of
        /// the value, not the declared field type. Example: fields a = 5 and b = byte[]{1, 2} at
        /// indent 1 give "\n    a: 5\n    b: 1 2", so the result always starts with a newline when
        /// there is a field.
        /// </summary>
        private static string StructToStringMarshal(object item, int indentLevel = 0)
        {
            string finalString = "";
            var indent = new string(' ', indentLevel * 4);
            string separator = "\n" + indent;
            item.GetType().GetFields().ForEach(field =>
            {
                Type type = field.GetValue(item).GetType();
                finalString += separator + field.Name + ": ";
                switch (type.Name)
                {
                    case "Int32[]":
                        Int32[] int32Array = field.GetValue(item) as Int32[];
                        finalString += string.Join(" ", int32Array);
                        break;
                    case "Byte[]":
                        Byte[] ByteArray = field.GetValue(item) as Byte[];
                        finalString += string.Join(" ", ByteArray);
                        break;
                    default:
                        finalString += field.GetValue(item);
                        break;
                }
            });
            return finalString;
        }

        #region LPR
        public event EventHandler<EntityChangedEventArgs<LPREvent>> LPRPlateDownloadCompleted;
        public string GetLPRPhoto(LPREvent lprEvent, string path)
        {

            return string.Empty;
        }

        public int GetLPRTotalFiles(Channel channel, DateTime startDate)
        {
            return 0;
        }

        public void StopLPRDownload(LPRChannel lprChannel)
        {
        }

        private object _lprDownloadLock = new object();
        private void LPRDownLoadPosCallBack(long lPlayHandle, long lTotalSize, long lDownLoadSize, long dwUser)
        {
        }
        #endregion

        #region faceDetection


        public event EventHandler<ChannelChangedEventArgs> ChannelChanged;
        public event EventHandler UnauthorizedRegisterAttemptsChanged;
        private object _faceDetectionDownloadLock = new object();

        #endregion

        /// <summary>
        /// Guards the counts taken in GetOpenVisualizationStreams and GetOpenStreams.
        /// </summary>
        private object _streamLock = new object();
        private object _connectLock = new object();
        private object _connectDeviceLock = new object();
        /// <summary>
        /// deviceTaskNameMap is a plain Dictionary, so every lookup, add and remove on it happens
        /// under this lock.
        /// </summary>
        private object _configurationLock = new object();
        private ReaderWriterLockSlim playMultiLock = new ReaderWriterLockSlim();
        private object _playLock = new object();

        /// <summary>
        /// Resolves the message adapter for ManufacturerType.Melnevel from the keyed index and
        /// creates every map the adapter keeps. Native callbacks such as the disconnect and
        /// download handlers are created once and held in fields, so the delegates stay reachable
        /// while the SDK may still call them.
        /// </summary>
        public MelnevelAdapter(IIndex<ManufacturerType, IMessageAdapter> messageAdapters, IP2PSDK p2pSDK, ICallazoUniqueAccountService UniqueAccountService, IViewManager viewManager = null)
        {
            _messageAdapters = messageAdapters;
            _messageAdapter = _messageAdapters[ManufacturerType.Melnevel];
            _viewManager = viewManager;
            _uniqueAccountService = UniqueAccountService;
            // The handler only copies e.Status into _uniqueAccountConnectionStatus. Reading the
            // current status right after subscribing gives the field a value before any event
            // arrives.
            _uniqueAccountService.UniqueAccountStatusChanged += OnStatusChanged;
            _uniqueAccountConnectionStatus = _uniqueAccountService.GetUniqueAccountStatus();
            _disconnectCallback = new NetSDKClass.fDisConnect(DisconnectEventCallback);
            _p2pSDK = p2pSDK;
            _cameraTaskQueue = new CameraTaskQueue();
            deviceSDKIdMap = new ConcurrentDictionary<long, long>();
            deviceExtraIdMap = new ConcurrentDictionary<long, long>();
            _connectedDevices = new ConcurrentDictionary<long, Device>();
            reconnectionTimerMap = new ConcurrentDictionary<long, Timer>();
            deviceTaskNameMap = new Dictionary<Device, Task>();
            windowHandlePlayPortMap = new ConcurrentDictionary<IntPtr, long>();
            channelRealHandleMap = new ConcurrentDictionary<long, long>();
            channelRealHandleExtraMap = new ConcurrentDictionary<long, long>();
            realHandlePlayPortMap = new ConcurrentDictionary<long, List<long>>();
            playPortToDrawLineMap = new ConcurrentDictionary<long, List<LineProperties>>();
            playPortToDrawRectangleMap = new ConcurrentDictionary<long, RectangleProperties>();
            playPortToMessageInfoMap = new ConcurrentDictionary<long, List<ITextRectangle>>();
            realDataCallbackMap = new ConcurrentDictionary<long, NetSDKClass.fRealDataCallBack>();
            portHandleDrawCallBackMap = new ConcurrentDictionary<long, PlaySDKClass.DrawCallBack>();
            _downloadHandleToLPREvent = new ConcurrentDictionary<IntPtr, LPREvent>();
            _lprDownloadCallback = new NetSDKClass.fDownLoadPosCallBack(LPRDownLoadPosCallBack);
            _downloadHandleToFaceDetectionEvent = new ConcurrentDictionary<IntPtr, FaceDetectionEvent>();
            _faceDetectionDownloadCallback = new NetSDKClass.fDownLoadPosCallBack(FaceDetectionDownloadCallback);
            _faceDetectionDataCallback = new NetSDKClass.fRealDataCallBack(FaceDetectionDataCallback);
            channelPlaybackHandleMap = new ConcurrentDictionary<Channel, long>();
            playbackHandlePlayPortMap = new ConcurrentDictionary<long, long>();
            playbackDataCallbackMap = new ConcurrentDictionary<long, NetSDKClass.fRealDataCallBack>();
            playbackHandleIsPlayingMap = new ConcurrentDictionary<long, bool>();
            actionUpdateTimeCallbackMap = new ConcurrentDictionary<long, Action<DateTime>>();
            playPortToFisheyeDataMap = new ConcurrentDictionary<long, FisheyeDrawingData>();
            portHandleFisheyeParams = new ConcurrentDictionary<long, FISHEYE_OPTPARAM>();
            portHandleFisheyeParamsFirstCall = new ConcurrentDictionary<long, Channel>();
            _alarmRecordingPlayPortMap = new ConcurrentDictionary<Video, int>();
            _videoRecordingMap = new ConcurrentDictionary<long, Video>();
            _videoRecordingTypeMap = new ConcurrentDictionary<Video, StreamType>();
            _playPortToVideoMap = new ConcurrentDictionary<long, Video>();
            _videoToRealMap = new ConcurrentDictionary<Video, IntPtr>();
            _videoEndCallbackMap = new ConcurrentDictionary<long, Action>();
            _fileEndCallbackMap = new ConcurrentDictionary<long, PlaySDKClass.FileCallBack>();
            _videoPlaybackCallback = new ConcurrentDictionary<long, PlaySDKClass.DisplayCallBack>();
            startedExternalPlayback = new ConcurrentDictionary<long, bool>();
            p2pPortDictionary = new ConcurrentDictionary<long, int>();
            _httpWebTunnelDeviceId = 0;
            _httpWebTunnelDevicePort = 0;
            _sdkWebTunnelDeviceId = 0;
            _sdkWebTunnelDevicePort = 0;
            deviceTaskMap = new Dictionary<Device, Task<Device>>();
            _playPortVideoStartCallbackMap = new ConcurrentDictionary<long, Action>();
            _realPlayVideoStartCallbacksMap = new ConcurrentDictionary<long, List<Action>>();
            _downloadingHandleToVideoMap = new Dictionary<IntPtr, Video>();
            ptzPlayingTour = new ConcurrentDictionary<long, PtzTour>();
            ptzPlayingTourTimer = new ConcurrentDictionary<long, Timer>();
            _downloadCallback = new NetSDKClass.fDownLoadPosCallBack(DownloadCallback);

            // Draws two strokes from the tip at (0,0) back to (2,-7) and (-2,-7), an open V.
            // Passing it as the stroke path with a null fill path makes BigArrowCap an outlined
            // arrowhead cap.
            GraphicsPath arrowPath = new GraphicsPath();
            arrowPath.AddLine(new Point(0, 0), new Point(2, -7));
            arrowPath.AddLine(new Point(0, 0), new Point(-2, -7));
            BigArrowCap = new CustomLineCap(null, arrowPath);
        }

        private static void OptimizeNetworkParameters()
        {
        }

        public void SetNetworkCapacity(NetworkCapacityOptions networkCapacity)
        {
        }

        public void SetSystemSettings(SystemSettings settings)
        {
            _systemSettings = settings;
        }

        public int GetSDKVersion()
        {
            return 0;
        }

        /// <summary>
        /// Runs only while IsInitialized is false, so repeated calls do nothing. It registers
        /// _disconnectCallback with the SDK, sets the connect timing, installs the message
        /// callback, and then sets the flag that CleanupSDK checks before tearing anything down.
        /// </summary>
        public void InitializeSDK()
        {
            if (!IsInitialized)
            {
                NetSDKClass.H264_DVR_Init(_disconnectCallback, 0);
                NetSDKClass.H264_DVR_SetConnectTime(10000, 1);
                _messageAdapter.SetDVRMessCallback();
                IsInitialized = true;
            }
        }

        /// <summary>
        /// One real-time handle can feed several play ports, so this adds up the port lists rather
        /// than counting handles. Example: handles holding lists of 2 and 1 ports give 3.
        /// </summary>
        public int GetOpenVisualizationStreams()
        {
            lock (_streamLock)
            {
                return realHandlePlayPortMap.Sum(k => k.Value.Count);
            }
        }

        /// <summary>
        /// Removes duplicate requests per device. If a name query for this Device is already in the
        /// map, that same task is returned. Otherwise a new one is created, recorded and started.
        /// Device is used as a Dictionary key, so matching follows Device's equality.
        /// </summary>
        public Task UpdateDeviceChannelsNameAsync(Device device)
        {
            Task task;
            lock (_configurationLock)
            {
                if (!deviceTaskNameMap.TryGetValue(device, out task))
                {
                    // The task is added to the map before it is started, and the start happens
                    // while the lock is held. The task's own cleanup also needs the lock, so it
                    // cannot remove its entry before the entry exists.
                    task = new Task(() => UpdateDeviceChannelsName(device));
                    deviceTaskNameMap.Add(device, task);
                    task.Start();
                }
            }
            return task;
        }

        /// <summary>
        /// Applies names only when the query returned some, because an empty list means no login or
        /// a failed config read. The finally block removes the device's map entry even when the
        /// query or update throws, so a later UpdateDeviceChannelsNameAsync starts a fresh task
        /// instead of returning a finished one.
        /// </summary>
        public void UpdateDeviceChannelsName(Device device)
        {
            try
            {
                List<Tuple<int, string>> channelNames = QueryChannelsName(device);
                if (channelNames.Count > 0)
                {
                    SetChannelsLocalName(device, channelNames);
                }
            }
            finally
            {
                lock (_configurationLock)
                {
                    deviceTaskNameMap.Remove(device);
                }
            }
        }

        /// <summary>
        /// When the device has no login id, this connects synchronously and blocks on
        /// ConnectDevice, then checks the map again and returns an empty list if login still
        /// failed. It reads the channel-name block for all channels (channel -1). A successful read
        /// always yields 64 entries, whatever the device's real channel count.
        /// </summary>
        private List<Tuple<int, string>> QueryChannelsName(Device device)
        {
            List<Tuple<int, string>> channelNames = new List<Tuple<int, string>>();
            if (!deviceSDKIdMap.ContainsKey(device.Id))
            {
                Task.WaitAll(ConnectDevice(device, device.UserName, device.Password, CancellationToken.None, true));
            }

            long loginId;
            if (!deviceSDKIdMap.TryGetValue(device.Id, out loginId))
            {
                return channelNames;
            }

            // The struct is boxed into object so GetDevConfig can fill it through ref. It is cast
            // back to read the result.
            object config = default(SDK_ChannelNameConfigAll);
            if (NetSDKClass.GetDevConfig(loginId, SDK_CONFIG_TYPE.E_SDK_CONFIG_CHANNEL_NAME, -1, ref config))
            {
                char[] channelTitle = ((SDK_ChannelNameConfigAll)config).channelTitle;
                for (int i = 0; i < 64; i++)
                {
                    // Slot i covers characters i*64 to i*64+63. Example: slot 2 spans characters
                    // 128 to 191. Trailing NULs are cut, so a slot of "Door" followed by 60 NULs
                    // yields "Door".
                    string name = new string(channelTitle).Substring(i * 64, 64).TrimEnd('\0');
                    channelNames.Add(new Tuple<int, string>(i, name));
                }
            }
            return channelNames;
        }

        /// <summary>
        /// Walks channel numbers 0 up to the device's channel count, captured before the loop, and
        /// matches each with the tuple of the same index. Missing channels are created. If a
        /// missing channel is found on a deleted device, the whole update stops. Names are cut to
        /// 32 characters, and NeedToSave is raised only on a real change, except for single-channel
        /// devices.
        /// </summary>
        private void SetChannelsLocalName(Device device, List<Tuple<int, string>> tuples)
        {
            int channelCount = device.Channels.Count;
            for (int channelCounter = 0; channelCounter < channelCount; channelCounter++)
            {
                string channelName = "";
                Tuple<int, string> tuple = tuples.FirstOrDefault(t => t.Item1 == channelCounter);
                if (tuple != null)
                {
                    channelName = tuple.Item2;
                    // Truncation comes before trimming NULs here, so a 40-character slot keeps its
                    // first 32 characters and then loses any trailing NULs.
                    if (tuple.Item2.Length > 32)
                    {
                        channelName = channelName.Substring(0, 32);
                    }
                    channelName = channelName.TrimEnd('\0');
                }

                Channel channel = device.GetChannelByNumber(channelCounter);
                if (channel == null)
                {
                    if (device.IsDeleted)
                    {
                        return;
                    }
                    channel = new Channel();
                    channel.Number = channelCounter;
                    channel.Device = device;
                    channel.IsSingle = channelCount == 1;
                    channel.IsFisheye = IsFisheye(channel);
                    device.Channels.Add(channel);
                    device.NeedToSave = true;
                }
                else
                {
                    bool wasFisheye = channel.IsFisheye;
                    channel.IsFisheye = IsFisheye(channel);
                    // The |= keeps a true set by an earlier channel and adds this channel's
                    // fisheye change.
                    device.NeedToSave |= wasFisheye != channel.IsFisheye;
                }

                // A device with one channel always names it after the device and always flags a
                // save, whatever the device reported.
                if (channelCount == 1)
                {
                    channel.Name = device.Name;
                    device.NeedToSave = true;
                }
                else
                {
                    if (string.IsNullOrEmpty(channelName))
                    {
                        // Blank device names become 1-based labels. Example: channel number 0
                        // becomes "CAM 1".
                        channelName = "CAM " + (channelCounter + 1).ToString();
                    }
                    if (channel.Name != channelName)
                    {
                        channel.Name = channelName;
                        device.NeedToSave = true;
                    }
                }
            }
        }

        /// <summary>
        /// Single-channel form of the update above. Here the trailing NULs are trimmed before the
        /// name is cut to 32 characters. A channel marked IsSingle ignores the given name and takes
        /// the device name, returning early. For other channels a blank name falls back to "CAM
        /// n+1", and the name is stored only when it differs.
        /// </summary>
        private void SetChannelsLocalName(Device device, int channelNumber, string channelName)
        {
            channelName = channelName.TrimEnd('\0');
            if (channelName.Length > 32)
            {
                channelName = channelName.Substring(0, 32);
            }

            Channel channel = device.GetChannelByNumber(channelNumber);
            if (channel == null)
            {
                if (device.IsDeleted)
                {
                    return;
                }
                channel = new Channel();
                channel.Number = channelNumber;
                channel.Device = device;
                channel.IsSingle = channelNumber == 1;
                channel.IsFisheye = IsFisheye(channel);
                device.Channels.Add(channel);
                device.NeedToSave = true;
            }
            else
            {
                bool wasFisheye = channel.IsFisheye;
                channel.IsFisheye = IsFisheye(channel);
                device.NeedToSave |= wasFisheye != channel.IsFisheye;
            }

            if (channel.IsSingle)
            {
                channel.Name = device.Name;
                device.NeedToSave = true;
                return;
            }

            if (string.IsNullOrEmpty(channelName))
            {
                channelName = "CAM " + (channelNumber + 1).ToString();
            }
            if (channel.Name != channelName)
            {
                channel.Name = channelName;
                device.NeedToSave = true;
            }
        }

        /// <summary>
        /// Makes sure channels 0 to numChannels-1 exist. New channels get "CAM i+1", or the device
        /// name when there is exactly one. Existing channels keep their names and only have
        /// IsFisheye refreshed. Extra channels beyond numChannels are left as they are. The loop
        /// stops at the first missing channel if the device is deleted.
        /// </summary>
        private void CreateDeviceChannels(Device device, int numChannels)
        {
            for (int i = 0; i < numChannels; i++)
            {
                Channel channel = device.GetChannelByNumber(i);
                if (channel == null)
                {
                    if (device.IsDeleted)
                    {
                        return;
                    }
                    channel = new Channel();
                    channel.Name = numChannels == 1 ? device.Name : "CAM " + (i + 1).ToString();
                    channel.Number = i;
                    channel.Device = device;
                    channel.IsSingle = numChannels == 1;
                    channel.IsFisheye = IsFisheye(channel);
                    device.Channels.Add(channel);
                    device.NeedToSave = true;
                }
                else
                {
                    bool wasFisheye = channel.IsFisheye;
                    channel.IsFisheye = IsFisheye(channel);
                    device.NeedToSave |= wasFisheye != channel.IsFisheye;
                }
            }
        }

        /// <summary>
        /// Logs in if needed and reads the full 64-slot name table. It replaces the slot for
        /// channel.Number with newChannelName and writes the table back. Only when the device
        /// accepts the write is the name copied onto the local channel, where it is cut to 32
        /// characters even though the device slot holds 64. It returns false when there is no login
        /// or the table cannot be read.
        /// </summary>
        public bool SetupChannelName(Channel channel, string newChannelName)
        {
            if (!deviceSDKIdMap.ContainsKey(channel.Device.Id))
            {
                Task.WaitAll(ConnectDevice(channel.Device, channel.Device.UserName, channel.Device.Password, CancellationToken.None, true));
            }

            long loginId;
            if (!deviceSDKIdMap.TryGetValue(channel.Device.Id, out loginId))
            {
                return false;
            }

            List<Tuple<int, string>> channelNames = QueryChannelsName(channel.Device);
            if (channelNames.Count == 0)
            {
                return false;
            }
            // Each slot is padded with NULs and then cut to exactly 64 characters, so the joined
            // block keeps the layout QueryChannelsName expects (64 × 64 = 4096). Example: "Gate"
            // becomes "Gate" plus 60 NULs, and a 70-character name loses its last 6.
            char[] channelTitle = string.Concat(channelNames
                .Select(tuple => (tuple.Item1 == channel.Number ? newChannelName : tuple.Item2).PadRight(64, '\0').Substring(0, 64))
                .ToList()).ToCharArray();
            object config = new SDK_ChannelNameConfigAll { channelTitle = channelTitle };
            bool result = NetSDKClass.SetDevConfig(loginId, SDK_CONFIG_TYPE.E_SDK_CONFIG_CHANNEL_NAME, channel.Number, config);
            if (result)
            {
                SetChannelsLocalName(channel.Device, channel.Number, newChannelName);
            }
            return result;
        }

        /// <summary>
        /// Same write as the overload above, but it sends the channel's current local Name to the
        /// device instead of a new one.
        /// </summary>
        public bool SetupChannelName(Channel channel)
        {
            if (!deviceSDKIdMap.ContainsKey(channel.Device.Id))
            {
                Task.WaitAll(ConnectDevice(channel.Device, channel.Device.UserName, channel.Device.Password, CancellationToken.None, true));
            }

            long loginId;
            if (!deviceSDKIdMap.TryGetValue(channel.Device.Id, out loginId))
            {
                return false;
            }

            List<Tuple<int, string>> channelNames = QueryChannelsName(channel.Device);
            if (channelNames.Count == 0)
            {
                return false;
            }
            char[] channelTitle = string.Concat(channelNames
                .Select(tuple => (tuple.Item1 == channel.Number ? channel.Name : tuple.Item2).PadRight(64, '\0').Substring(0, 64))
                .ToList()).ToCharArray();
            object config = new SDK_ChannelNameConfigAll { channelTitle = channelTitle };
            bool result = NetSDKClass.SetDevConfig(loginId, SDK_CONFIG_TYPE.E_SDK_CONFIG_CHANNEL_NAME, channel.Number, config);
            if (result)
            {
                SetChannelsLocalName(channel.Device, channel.Number, channel.Name);
            }
            return result;
        }

        /// <summary>
        /// Upper-cases the model name and returns the value of the first dictionary entry, in
        /// enumeration order, whose key is a prefix of it. Keys are compared as stored, so only
        /// upper-case keys can match. Blank input returns DeviceType.Unknown, while a name with no
        /// match gets the default DeviceType from FirstOrDefault.
        /// </summary>
        private DeviceType GetDeviceTypeByModel(string name)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                return DeviceType.Unknown;
            }
            return ModelDeviceTypesDictionary.FirstOrDefault(q => name.ToUpper().StartsWith(q.Key)).Value;
        }

        public bool GetFirmwareVerification()
        {
            return true;
        }

        public List<DeviceLogItem> GetDeviceLogByDate(Device device, DateTime startDate, DateTime endDate, DeviceLogType deviceLogType)
        {
            return new List<DeviceLogItem>();
        }

        /// <summary>
        /// Any exception while converting is logged and a partly filled item is returned. Fields
        /// after the failing one keep their defaults, so one bad entry does not end a whole log
        /// read.
        /// </summary>
        private DeviceLogItem ParseDeviceLogsToDeviceLogItem(SDK_LogItem logItemEx)
        {
            DeviceLogItem logItem = new DeviceLogItem();
            try
            {
                logItem.Time = SystemTimeToDateTime(logItemEx.stLogTime);
                logItem.User = FixString(logItemEx.sUser);
                logItem.Type = FixString(logItemEx.sType);
                logItem.Detail = FixString(logItemEx.sData);
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Error parsing device log entry {0}", logItemEx.ToString());
            }
            return logItem;
        }

        /// <summary>
        /// Does nothing unless InitializeSDK has run. Device search and the task queue are stopped
        /// first. Every real-time handle is then stopped and its data callback detached, and every
        /// play port in _playPortToVideoMap is stopped, closed and freed. Disconnection and library
        /// cleanup run on a worker thread, and the wait is capped at 30000 ms; if the worker is
        /// slower, the method returns while it keeps running.
        /// </summary>
        public void CleanupSDK()
        {
            if (!IsInitialized)
            {
                return;
            }

            StopDeviceSearch();
            _cameraTaskQueue.Dispose();

            foreach (KeyValuePair<long, List<long>> realHandle in realHandlePlayPortMap)
            {
                NetSDKClass.H264_DVR_StopPlayBack(realHandle.Key);
                NetSDKClass.H264_DVR_SetRealDataCallBack(realHandle.Key, null, 0);
            }

            foreach (KeyValuePair<long, Video> playPort in _playPortToVideoMap)
            {
                PlaySDKClass.H264_PLAY_Stop(playPort.Key);
                PlaySDKClass.H264_PLAY_CloseFile(playPort.Key);
                PlaySDKClass.H264_PLAY_FreePort(playPort.Key);
            }

            Task cleanupTask = Task.Factory.StartNew(() =>
            {
                // Blocking on Result keeps the P2P and network SDK cleanup from running until
                // every device has been disconnected. The returned value itself is discarded.
                _ = DisconnectAllAsync(null).Result;
                _p2pSDK.Cleanup();
                NetSDKClass.H264_DVR_Cleanup();
            });
            Task.WaitAny(cleanupTask, Task.Delay(30000));
        }

        public void OnStatusChanged(object sender, UniqueAccountStatusChangeEventArgs e)
        {
            _uniqueAccountConnectionStatus = e.Status;
        }

        /// <summary>
        /// Counts window handles bound to a play port, one per handle. This differs from
        /// GetOpenVisualizationStreams, which counts every port of every real-time handle.
        /// </summary>
        private int GetOpenStreams()
        {
            lock (_streamLock)
            {
                return windowHandlePlayPortMap.Count;
            }
        }

        /// <summary>
        /// Returns the product type from the device's serial-number ability config, or "Unknown"
        /// when it is blank. The result is also "Unknown" when the device has no login id, the read
        /// fails, or anything throws. The no-login and failed-read paths log through
        /// HandleDeviceError, which can also mark the device Offline.
        /// </summary>
        private string GetDeviceType(Device device)
        {
            try
            {
                long loginId;
                if (deviceSDKIdMap.TryGetValue(device.Id, out loginId))
                {
                    object config = default(SDK_AbilitySerialNo);
                    if (NetSDKClass.GetDevConfig(loginId, SDK_CONFIG_TYPE.E_SDK_CONFIG_ABILITY_SERIALNO, -1, ref config))
                    {
                        SDK_AbilitySerialNo serialNo = (SDK_AbilitySerialNo)config;
                        string productType = FixString(serialNo.productType);
                        if (string.IsNullOrWhiteSpace(productType))
                        {
                            productType = "Unknown";
                        }
                        return productType;
                    }
                }

                DeviceException exception = HandleDeviceError(device);
                logger.Error(exception, "GetDeviceType returned false for device {0}:{1}", device.Id, device.Name);
            }
            catch (Exception ex)
            {
                logger.Error(ex, "GetDeviceType error for device {0}:{1}", device.Id, device.Name);
            }
            return "Unknown";
        }

        /// <summary>
        /// Copies length bytes from unmanaged memory into a new managed array. The pointer must be
        /// readable for that many bytes, and a length of 0 gives an empty array.
        /// </summary>
        private static byte[] ConvertByteArray(IntPtr pBuf, int length)
        {
            byte[] buffer = new byte[length];
            Marshal.Copy(pBuf, buffer, 0, length);
            return buffer;
        }

        /// <summary>
        /// Turns a native array of numItems structs into a list. A null pointer gives an empty
        /// list. All numItems × SizeOf&lt;T&gt; bytes are copied at once, split into one buffer per
        /// item, and each buffer is marshalled through a single reused unmanaged scratch block.
        /// Example: a 16-byte T with 3 items copies 48 bytes and produces three 16-byte slices.
        /// Because items is assigned only once the list is complete, an error while building it is
        /// logged and leaves an empty list.
        /// </summary>
        private List<T> PtrToArray<T>(IntPtr ptr, int numItems)
        {
            List<T> items = new List<T>();
            if (ptr == IntPtr.Zero)
            {
                return items;
            }

            try
            {
                int objSize = Marshal.SizeOf<T>();
                int totalSize = objSize * numItems;
                byte[] buffer = new byte[totalSize];
                Marshal.Copy(ptr, buffer, 0, totalSize);
                byte[][] itemBuffers = MakeByteArrayArray(buffer, numItems, objSize);
                IntPtr objPtr = Marshal.AllocHGlobal(objSize);
                // Select is lazy, so ToList forces every item to be read before FreeHGlobal
                // releases the scratch block those reads depend on.
                items = itemBuffers.Select(obj =>
                {
                    Marshal.Copy(obj, 0, objPtr, objSize);
                    return Marshal.PtrToStructure<T>(objPtr);
                }).ToList();
                Marshal.FreeHGlobal(objPtr);
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Error parsing pointer to array");
            }
            return items;
        }
    }
}
