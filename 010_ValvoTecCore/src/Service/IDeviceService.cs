/*
 * Declares the contract the rest of the program uses to work with video devices and their
 * channels. It covers saving and loading devices, channels, photos, videos, PTZ tours and alarm
 * channels; discovery and connection; live view, fisheye, audio and drawing on a native window
 * handle; local and remote playback, downloads and conversion; manual recording; alarm outputs;
 * firmware; and time sync. Many operations come as Start/Stop pairs that take the same channel and
 * handle. Changes are reported to subscribers through events. Several members come as both
 * Task-returning and synchronous variants.
 */
using ValvoTec.Core.Enums;
using ValvoTec.Core.Events;
using ValvoTec.Core.Logs;
using ValvoTec.Core.ViewModel;
using ValvoTec.Model;
using ValvoTec.Model.Devices;
using ValvoTec.Model.DeviceSettings;
using ValvoTec.Model.DeviceSettings.Enums;
using ValvoTec.Model.FaceRecognition;
using ValvoTec.Model.IVS.FaceDetection;
using ValvoTec.Model.Layouts;
using ValvoTec.Model.LiveEvents.Enums;
using ValvoTec.Model.LicensePlate;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace ValvoTec.Core.Service
{
    /// <summary>
    /// Several members are overloaded only by parameter type (CreateOrUpdate, Delete, Reload,
    /// StopManualRecording, SynchronizeDeviceTime), so the compile-time argument type picks which
    /// entity the call acts on.
    /// </summary>
    public interface IDeviceService
    {
        #region CRUD
        /// <summary>
        /// Unlike the other CreateOrUpdate overloads, the Device one returns void, so callers get
        /// no success flag for devices.
        /// </summary>
        void CreateOrUpdate(Device device);
        bool CreateOrUpdate(Channel channel);
        bool CreateOrUpdate(Video video);
        bool CreateOrUpdate(Photo photo);
        /// <summary>
        /// The list overload returns a single bool for the whole batch, not one result per photo.
        /// </summary>
        bool CreateOrUpdate(List<Photo> photos);
        bool TryRenameFile(Photo photo);
        bool TryRenameFile(Video video);
        bool PlaybackSpeedControl(bool isSpeedUp);
        Device GetById(long id);
        /// <summary>
        /// The list overload returns nothing, while the single-id overload below reports success as
        /// a bool.
        /// </summary>
        void Delete(List<long> ids);
        bool Delete(long id);
        bool DeleteUnfinishedVideos();
        Channel GetChannelById(long id);
        bool DeleteChannel(long id);
        PtzTour GetPtzTourById(long id);
        /// <summary>
        /// Returns a plain List rather than a Task, so the result is complete when the call returns
        /// despite the method's name.
        /// </summary>
        List<DeviceLogDto> GetAllDevicesNameAsync();
        List<Device> GetAll();
        List<Channel> GetAllChannels();
        void DeleteAllChannelGridSetups(IEnumerable<Channel> cameraGrids);
        #endregion

        #region Device
        /// <summary>
        /// Discovery reports its results only through the two callbacks, not through a return
        /// value. StopDiscover is the matching call to end it.
        /// </summary>
        void StartDiscover(Action<Device> foundDeviceCB, Action<Exception> errorCB);
        void StopDiscover();
        /// <summary>
        /// shouldSave defaults to true; pass false to connect without the save that the name of
        /// this flag implies.
        /// </summary>
        Task<Device> ConnectDevice(Device device, bool shouldSave = true);
        /// <summary>
        /// All optional arguments may be left out: the fisheye parameters, the start callback and
        /// the stream type default to null, and enforceStreamLimit defaults to true. The result is
        /// a nullable StreamType, so callers must handle a null result.
        /// </summary>
        Task<StreamType?> StartVisualization(Channel channel, IntPtr handle, FisheyeParameters fisheyeParameters = null, Action videoStartedCallback = null, StreamType? streamType = null, bool enforceStreamLimit = true);
        /// <summary>
        /// Takes the same channel and window handle pair that StartVisualization accepts.
        /// </summary>
        Task StopVisualization(Channel channel, IntPtr handle);
        void ChangeVisualization(StreamType? streamType = null);
        void StartFishEye(Channel channel, IntPtr handle, FisheyeParameters parameters);
        void StopFishEye(Channel channel, IntPtr handle);
        /// <summary>
        /// The two values come back as an unnamed Tuple, so callers read them as Item1 and Item2.
        /// </summary>
        Tuple<int, int> GetResolution(Channel channel, IntPtr handle);
        void SetZoom(Channel channel, IntPtr handle, double x, double y, double width, double height);
        void StartAudio(IntPtr handle, Channel channel);
        void StopAudio(Channel channel);
        void SetVolume(Channel channel, IntPtr handle, int volume);
        void SetAdjustedVolume(Channel channel, IntPtr handle, int volume);
        int GetVolume(Channel channel, IntPtr handle);
        bool NameExists(string deviceName);
        bool IpAndPortExists(string ip, int port);
        /// <summary>
        /// isDomain tells the check whether address is a domain name rather than an IP, unlike
        /// IpAndPortExists, which takes only an IP.
        /// </summary>
        bool AddressAndPortExists(string address, int port, bool isDomain);
        bool SerialNumberExists(string serialNumber);
        void SetVideoEffect(Channel channel, IntPtr handle, VisualEffect visualEffect);
        VisualEffect GetVideoEffect(Channel channel, IntPtr handle);
        void ResetVideoEffect(Channel channel, IntPtr handle);
        /// <summary>
        /// DevicesChanged and DeviceStatusChanged share the same argument type, so one handler
        /// method can be attached to both.
        /// </summary>
        event EventHandler<DevicesChangedEventArgs> DevicesChanged;
        event EventHandler<DevicesChangedEventArgs> DeviceStatusChanged;
        event EventHandler<ChannelChangedEventArgs> ChannelChanged;
        event EventHandler<DeviceMessageEventArgs> DeviceMessage;
        event EventHandler<ChannelStreamChangedEventArgs> ChannelStreamChanged;
        List<Device> SearchDeviceByName(string name);
        Device DisconnectDevice(Device device);
        Task<List<Device>> ConnectAllAsync(List<Device> devices);

        /// <summary>
        /// connectionCallback is optional and defaults to null. The method returns a
        /// List&lt;Device&gt; built from the list it is given.
        /// </summary>
        List<Device> DeleteUnsupportedDevices(List<Device> deviceList, Action connectionCallback = null);

        List<Device> DeleteDuplicateDevices();

        /// <summary>
        /// The parameterless overload above takes no device, while this one is given a specific
        /// device.
        /// </summary>
        List<Device> DeleteDuplicateDevices(Device device);

        void StopConnection();

        /// <summary>
        /// Task-returning counterpart of ManualDisconnection below; both report the outcome as a
        /// bool.
        /// </summary>
        Task<bool> ManualDisconnectionAsync(Device device);

        /// <summary>
        /// deviceList defaults to null, so callers may omit it.
        /// </summary>
        Task DisconnectAllDevices(List<Device> deviceList = null);

        bool ManualDisconnection(Device device);
        void ExecutePtzOperation(Channel channel, PtzOperation ptzOperation);

        /// <summary>
        /// Returns True if it´s your turn to speak False if someone else is already speaking.
        /// </summary>
        bool StartBidirectionalAudio(Channel channel, bool isByChannel = true);
        /// <summary>
        /// Counterpart of StartBidirectionalAudio, which reports through its bool whether the
        /// caller may speak.
        /// </summary>
        void StopBidirectionalAudio(Channel channel);
        /// <summary>
        /// width and height are passed alongside the line properties as doubles.
        /// </summary>
        void StartDrawLine(Channel channel, IntPtr handle, LineProperties lineProperties, double width, double height);
        void StopDrawLine(Channel channel, IntPtr handle);
        /// <summary>
        /// Takes the same width and height pair as StartDrawLine, but with rectangle properties.
        /// </summary>
        void StartDrawRectangle(Channel channel, IntPtr handle, RectangleProperties lineProperties, double width, double height);
        void StopDrawRectangle(Channel channel, IntPtr handle);
        void AddTextDraw(Channel channel, IntPtr handle, ITextRectangle text);
        void ClearTextDraw(Channel channel, IntPtr handle);
        void SetFisheyeZoom(Channel channel, IntPtr handle, double x, double y, bool zoomIn);
        void MoveFisheye(Channel channel, IntPtr handle, EptzCommandParameter eptzData);
        void StopFisheyeMovement(Channel channel, IntPtr handle, EptzCommandParameter eptzData);
        bool DeletePreset(int presetNumber);
        #endregion

        #region Playback
        Task StopExternalPlayback(Channel channel, IntPtr handle);
        /// <summary>
        /// recordFiles is supplied by the caller, for example from GetRecordFileList. streamType
        /// defaults to Sub, and the time callback, when given, receives DateTime values.
        /// </summary>
        Task StartExternalPlayback(IntPtr handle,
            Channel channel,
            DateTime startDate,
            DateTime endDate,
            List<RecordFile> recordFiles,
            FisheyeParameters fisheyeParameters = null,
            bool isPlayingBackwards = false,
            StreamType streamType = StreamType.Sub,
            Action<DateTime> UpdateTimeCallback = null);
        /// <summary>
        /// endCallback is required here, unlike the other optional callbacks. isSeeking defaults to
        /// false.
        /// </summary>
        Task StartLocalPlayback(IntPtr handle, Video video, Action endCallback, FisheyeParameters fisheyeParameters = null, bool isPlayingBackwards = false, Action<DateTime> UpdateTimeCallback = null, bool isSeeking = false);
        Task StopLocalPlayback(IntPtr handle, Video video);
        bool SetLocalPlaybackTime(IntPtr handle, Video video, DateTime setTime);
        bool PlayLocalPlayback(IntPtr handle, Video video);

        /// <summary>
        /// Returns a Task that takes a CancellationToken, so a long search over the date range can
        /// be cancelled.
        /// </summary>
        Task<List<MotionDetectionInformation>> GetSmartSearchFrames(
            Channel channel,
            DateTime startDate,
            DateTime endDate,
            CancellationToken cancellationToken
            );

        /// <summary>
        /// Returns a Task and accepts a CancellationToken, so callers can stop waiting.
        /// </summary>
        Task WaitReproductionStarted(Channel channel, IntPtr lRealHandle, CancellationToken cancellationToken);
        bool ReversePlayback(Channel channel, IntPtr handle, bool playBackwards);
        bool ReversePlaybackGroup(Device device, bool isPlayBackwards);
        void PauseOrResumePlayback(IntPtr handle, bool isPause, Channel channel = null);
        void PauseOrResumeLocalPlayback(IntPtr handle, bool isPause, Video video = null);
        void StepExternalPlayback(Channel channel, IntPtr handle);
        void StepBackwardsExternalPlayback(Channel channel, IntPtr handle);
        /// <summary>
        /// direction defaults to 0 and repeatSetSpeed to false when omitted.
        /// </summary>
        void SetExternalPlaybackSpeed(Channel channel, IntPtr handle, float speed, int direction = 0, bool repeatSetSpeed = false);
        void SetPlotsOnZoom(Channel channel, IntPtr handle, bool enable);
        /// <summary>
        /// The played time is returned as an unsigned int.
        /// </summary>
        uint GetPlayedTime(Channel channel);
        Task<List<RecordFile>> GetRecordFileList(Channel channel, DateTime startDate, DateTime endDate, List<RecordFileType> recordFileTypes, CancellationToken cancellationToken, TimelineType timelineType = TimelineType.All, StreamType streamType = StreamType.Sub);
        /// <summary>
        /// Besides returning a list, this method also takes a ConcurrentBag&lt;DateTime&gt;. That
        /// collection supports adds from several threads at once.
        /// </summary>
        Task<List<DateTime>> GetDateListWithRecords(Channel channel, DateTime startDate, DateTime endDate, List<RecordFileType> recordFileTypes, CancellationToken cancellationToken, ConcurrentBag<DateTime> dateList, TimelineType timelineType = TimelineType.All);
        Task<bool> DateSpanHasRecords(Channel channel, DateTime startDate, DateTime endDate, CancellationToken cancellationToken, StreamType streamType);
        /// <summary>
        /// Defaults to RecordFileType.All and LiveEventsType.All when no event type is given.
        /// </summary>
        Task<bool> StartPlaybackDownloadByTime(Device device, Channel channel, DateTime startDate, DateTime endDate, StreamType streamType, RecordFileType recordFileType = RecordFileType.All, LiveEventsType liveEventType = LiveEventsType.All);

        /// <summary>
        /// Downloads are stopped by the Video they produce, not by the channel and dates used to
        /// start them.
        /// </summary>
        Task<bool> StopPlaybackDownload(Video video);
        #endregion

        /// <summary>
        /// Counts open streams per channel and stream type, for example as used with the stream
        /// limit in StartVisualization.
        /// </summary>
        int CountStreamsOpen(Channel channel, StreamType streamType);

        #region Manual Recording
        /// <summary>
        /// Method for starting a video recording for a specific channel.
        /// Although the device can only record one channel at a time, the SDK permits executing multiple recordings at the same time.
        /// </summary>
        bool StartManualRecording(IntPtr handle, Channel channel, StreamType streamType, Action videoReadyCallback = null);
        /// <summary>
        /// Snapshot variants exist per Video and per channel plus stream type, matching the two
        /// StopManualRecording overloads.
        /// </summary>
        void SnapShotVideoRecording(Video video);
        void SnapShotManualRecording(Channel channel, StreamType streamType);
        void StopManualRecording(Channel video, StreamType streamType);
        void StopManualRecording(Video video);
        #endregion

        #region Photo
        /// <summary>
        /// isMainStream defaults to true, so the main stream is used unless the caller asks
        /// otherwise.
        /// </summary>
        Photo CreatePhoto(IntPtr handle, Channel channel, bool isMainStream = true);
        /// <summary>
        /// Returns a list of photos from one call; SaveTriplePhotos later in this interface accepts
        /// such a list with its channel.
        /// </summary>
        Task<List<Photo>> CreateTriplePhotos(IntPtr handle, Channel channel, bool isMainStream = true);
        Photo GetPhotoByName(string name);
        Video GetVideoByName(string name);
        Video GetVideoById(long id);
        bool DeletePhoto(Photo photo);
        bool DeleteVideo(Video video);
        void DeleteVideos(List<Video> videos);
        Photo Reload(Photo photo);
        Video Reload(Video video);
        List<Photo> GetAllPhotos();
        List<Video> GetAllVideos();
        void Cleanup();
        bool PhotoExists(Photo photo);
        bool VideoExists(Video video);
        /// <summary>
        /// DownloadingVideoChanged carries VideoChangedArgs, while ConvertingVideoChanged uses the
        /// plain EventHandler with no specific payload.
        /// </summary>
        event EventHandler<VideoChangedArgs> DownloadingVideoChanged;
        event EventHandler ConvertingVideoChanged;
        /// <summary>
        /// newImageSrc defaults to null, so the source may be left out.
        /// </summary>
        void UpdateImageSrc(Photo photo, string newImageSrc = null);
        void CopyPhoto(Photo photo, string imageSrc);
        FileInfo GetFileInfo(string path);
        bool SaveSnapshot(Photo photo);
        Photo GetPhotoByImageSrc(string videoSrc);
        #endregion

        #region Video
        void UpdateVideoSrc(Video video, string newVideoSrc = null);
        void CopyVideo(Video video, string videoSrc);
        /// <summary>
        /// One overload converts a single video between two paths; the other takes a channel and a
        /// list of videos and reports a bool.
        /// </summary>
        Task StartConversion(Video video, string sourcePath, string destinationPath);
        Task <bool> StartConversion(Channel channel, List<Video> videos);
        void StopConversion(Video video);
        bool StopPlaybackConversion(Video video);
        bool DeleteFile(string path);
        /// <summary>
        /// Its signature matches EventHandler&lt;VideoChangedArgs&gt;, so it can be attached
        /// directly to DownloadingVideoChanged.
        /// </summary>
        void OnDownloadingVideoChanged(object sender, VideoChangedArgs e);
        bool StopAndDeleteRecording(Video video);
        #endregion

        #region Device Time
        /// <summary>
        /// Check if the device time skewed
        /// </summary>
        bool CheckDeviceTime(Device device, bool shouldFix);

        /// <summary>
        /// Check the time of all devices and return the list of devices with time skewed
        /// </summary>
        List<string> GetDevicesWithSkewedTime(List<Device> deviceList);
        /// <summary>
        /// One overload targets a single device; the parameterless one takes no device.
        /// </summary>
        void SynchronizeDeviceTime(Device device);
        void SynchronizeDeviceTime();
        #endregion

        #region Snapshot

        /// <summary>
        /// The image is delivered as a System.Drawing Bitmap through callBack; the bool return is
        /// separate from the image itself.
        /// </summary>
        bool SnapPicture(Device device, Channel channel, QualityType quality, uint imageSize, int mode, uint interval, Action<Bitmap> callBack);
        #endregion
        #region Channel name
        /// <summary>
        /// Sets channel name if in a range of length
        /// </summary>
        /// <returns>True if channel name is in range, false otherwise</returns>
        bool SetupChannelName(Channel channel, string newChannelName);
        /// <summary>
        /// Overload with no new name argument, next to the one that checks a name length range.
        /// </summary>
        bool SetupChannelName(Channel channel);
        /// <summary>
        /// Task-returning and synchronous variants of the same channel-name update.
        /// </summary>
        Task UpdateDeviceChannelsNameAsync(Device device);
        void UpdateDeviceChannelsName(Device device);
        BitRateOptions CalculateBitRateByFps(Channel channel, int fps, int pixelCount);
        List<DeviceLogItem> GetDeviceLogByDate(Device device, DateTime startDate, DateTime endDate, DeviceLogType deviceLogType);
        #endregion

        #region Stream type

        StreamType NextStreamType();
        StreamType NextStreamTypeIfNew(Channel channel, StreamType streamType);
        /// <summary>
        /// channelsToOpen defaults to -1 when omitted. The result is an array of stream types for
        /// the given channels.
        /// </summary>
        StreamType[] NextNStreamType(List<Channel> channels, int channelsToOpen = -1);
        /// <summary>
        /// currentVisualizationOpenChannels defaults to 0. Returns a list of OpenChannelStream
        /// built from the one passed in.
        /// </summary>
        List<OpenChannelStream> AdjustOpenChannelList(List<OpenChannelStream> list, int currentVisualizationOpenChannels = 0);
        StreamType GetStreamType(int channelsToOpen);
        #endregion
        #region Sensor
        /// <summary>
        /// Returns the timeout as a bare int; its unit is not given by the signature.
        /// </summary>
        int GetVisualizationTimeout();

        #endregion

        #region Sensor
        void UpdateAlarmOut(Device device);

        /// <summary>
        /// Sets an alarm zone to off state instantly
        /// </summary>
        bool UpdateAlarmOutput(AlarmChannel device);

        /// <summary>
        /// Sets an alarm zone to on/off state for x amount of seconds
        /// </summary>
        bool SetAlarmOut(AlarmChannel channel, bool isOn);
        /// <summary>
        /// period is an int and callback defaults to null, so a timed output can be set without a
        /// completion action.
        /// </summary>
        bool SetTimedAlarmOut(AlarmChannel channel, bool isOn, int period, Action callback = null);



        /// <summary>
        /// Returns a list of alarm channels even though it takes a single id.
        /// </summary>
        List<AlarmChannel> GetAlarmChannelById(long id);
        List<AlarmChannel> GetAllAlarmChannelOutputs();
        #endregion

        #region PtzTour
        bool CreateOrUpdate(PtzTour tour);
        /// <summary>
        /// Takes a list of ids so several tour items can be removed in one call.
        /// </summary>
        void DeleteTourIems(List<long> id);
        #endregion
        bool SaveTriplePhotos(List<Photo> photos, Channel channel);
        #region Firmware Upgrade
        string GetDeviceFirmwareVersion(Device device);
        DeviceMaintenanceSettings GetVersionSettings(Device selectedDevice);
        /// <summary>
        /// Returns a Task&lt;Device&gt;, which resolves to a Device object.
        /// </summary>
        Task<Device> SyncDevice(Device device);
        bool StartFirmwareUpgradeFromFile(Device device, string filePath);
        /// <summary>
        /// Check and start are separate calls for the on-device upgrade path, each returning a
        /// bool.
        /// </summary>
        bool CheckFirmwareUpgradeFromDevice(Device device);
        bool StartFirmwareUpgradeFromDevice(Device device);

        #endregion

        #region License Plate Recognition
        /// <summary>
        /// Both event lookups return a string rather than an image object.
        /// </summary>
        string GetLPRPhotos(LPREvent lprEvent);

        string GetFacePhoto(FaceDetectionEvent faceEvent);
        #endregion

        /// <summary>
        /// operationType tells the call which kind of data operation to record for the device.
        /// </summary>
        void Changed(Device device, DataOperationType operationType);
        Task<string> GetAddressWebInterfaceDevice(Device device);
        void SetAlarmChannelsOutputsToDevice(Device device);
        /// <summary>
        /// isPlayback defaults to false. The flow is returned as a long.
        /// </summary>
        long GetNetworkFlow(Channel channel, StreamType streamType, bool isPlayback = false);
        bool CreateOrUpdate(AlarmChannel alarmChannel);
        MotionDetectionInformation GetVideoDetectConfig(Channel channel);

        /// <summary>
        /// Gets device RTSP port
        /// </summary>
        /// <returns>RTSP Port if success, -1 otherwise</returns>
        Task<int> GetRTSPPort(Device device);
        /// <summary>
        /// Takes only the channel, with no handle, unlike most playback calls.
        /// </summary>
        void DisposePlaybackTimer(Channel channel);
        string GetSDKVersion();

        /// <summary>
        /// Face Recognition
        /// </summary>
        Task<List<FaceRecognitionCandidateInfo>> SearchFaceByPicture(Channel channel, DateTime startDate, DateTime endDate, int similarity, byte[] imgBuffer);

        /// <summary>
        /// Device counterpart of the Photo and Video Reload overloads.
        /// </summary>
        Device Reload(Device device);
        Task<bool> IsActiveP2p(Device device);
        /// <summary>
        /// Returns void rather than a Task despite its name, so callers cannot await it.
        /// setInputsToDevice defaults to false.
        /// </summary>
        void UpdateAlarmInputAsync(Device device, bool setInputsToDevice = false);
        void UpdateAlarmOutputAsync(Device device);

        /// <summary>
        /// Listening is started and stopped per device and IvsTrigger.
        /// </summary>
        void StartListenIVS(Device device, IvsTrigger trigger);

        void StopListenIVS(Device device, IvsTrigger liveEvents);

        /// <summary>
        /// Open, pause, close, speed and step act on a whole device's group. Channels join or leave
        /// individually with their handle; needPause defaults to false.
        /// </summary>
        bool OpenPlaybackGroup(Device device);
        bool PausePlayGroup(bool pause, Device device);
        bool ClosePlaybackGroup(Device device);
        bool RemoveChannelFromPlaybackGroup(IntPtr handler, Channel channel);
        bool SetPlaybackGroupSpeed(float fSpeed, Device device);
        bool StepPlaybackGroup(Device device);
        bool AddChannelToPlaybackGroup(Channel channel, IntPtr handler, bool needPause = false);

        /// <summary>
        /// Returns a FirmwareUpdateInfo object rather than the bool used by the upgrade checks
        /// above.
        /// </summary>
        FirmwareUpdateInfo CheckFirmwareUpdateInfo(Device device);

        DateTime GetDeviceTime(Device device);

        /// <summary>
        /// Looks a device up by its register id string instead of the numeric id used by GetById.
        /// </summary>
        Device GetByRegisterId(string registerId);

        /// <summary>
        /// connectionType defaults to ConnectionType.IP.
        /// </summary>
        Task<string> GetAddressWebInterfaceDeviceByRegister(Device device, ConnectionType connectionType = ConnectionType.IP);

        List<UnauthorizedRegisterAttempt> GetUnauthorizedRegisterAttempts();

        /// <summary>
        /// Clears the attempts listed by GetUnauthorizedRegisterAttempts.
        /// </summary>
        void ClearUnauthorizedRegisterAttempts();
    }
}
