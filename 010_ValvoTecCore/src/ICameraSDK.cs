using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using ValvoTec.Core.Enums;
using ValvoTec.Model;
using ValvoTec.Core.Events;
using ValvoTec.Core.Logs;
using ValvoTec.Model.Devices;
using DeviceSettings = ValvoTec.Model.DeviceSettings;

namespace ValvoTec.Core
{
    /// <summary>
    /// Contract for driving cameras and recorders: discovery, login, live view, playback,
    /// recording, export, device settings, users, alarms and plate and face events. Most calls are
    /// keyed by the channel or the window handle that shows its video, so a handle must be started
    /// before it is zoomed, drawn on or stopped.
    /// </summary>
    public interface ICameraSDK
    {
        /// <summary>
        /// Start broadcasting commands to search device and activate listen
        /// </summary>
        /// <param name="deviceFoundCB">callback when a device is found</param>
        /// <param name="errorCB"></param>
        void StartDeviceSearch(Action<Model.Devices.Device> deviceFoundCB, Action<Exception> errorCB);

        /// <summary>
        /// Stop broadcasting commands to search device 
        /// </summary>
        void StopDeviceSearch();

        /// <summary>
        /// To notify that a device has connected. Channels Id are also updated
        /// </summary>
        event EventHandler<DevicesChangedEventArgs> DeviceConnected;

        /// <summary>
        /// To notify that a device status has changed
        /// </summary>
        event EventHandler<DevicesChangedEventArgs> DeviceStatusChanged;

        /// <summary>
        /// To notify that a channel has had some modifications
        /// </summary>
        event EventHandler<ChannelChangedEventArgs> ChannelChanged;

        /// <summary>
        /// To notify that an unauthorized register has been made
        /// </summary>
        event EventHandler UnauthorizedRegisterAttemptsChanged;

        /// <summary>
        /// Connects to a device, seting up channels information
        /// </summary>
        /// <param name="device">Device to connect</param>
        /// <param name="username">Authenticate user type</param>
        /// <param name="password">Authenticate user password</param>
        /// <param name="cancellationToken">To cancel operation</param>
        /// <param name="shouldSave">Indicates if the connection result has to be saved into database</param>
        /// <returns></returns>
        Task<Model.Devices.Device> ConnectDevice(Model.Devices.Device device, string username, string password, CancellationToken cancellationToken, bool shouldSave = true);

        /// <summary>
        /// Gets the current network flow of a channel
        /// </summary>
        /// <param name="channel">Channel to get flow from</param>
        /// <param name="streamType">Type of stream, main or sub</param>
        /// <param name="isPlayback">Network flow is from a playback session</param>
        /// <returns></returns>
        long GetNetworkFlow(Channel channel, StreamType streamType, bool isPlayback = false);

        /// <summary>
        /// Connecta a handler as channel live recorder, sets ups stream quality
        /// </summary>
        /// <param name="channel">Channel to start visualization from</param>
        /// <param name="handle">Window backdrop</param>
        /// <param name="streamType">Type of stream, main or sub</param>
        /// <param name="fisheyeParameters">Indicates that channel is a fisheye camera</param>
        /// <param name="videoStartedCallback">Callback for video started</param>
        /// <param name="enforceStreamLimit">Stream limit must be enforced</param>
        /// <returns></returns>
        Task<StreamType?> StartVisualization(Channel channel, IntPtr handle, StreamType streamType, FisheyeParameters fisheyeParameters = null, Action videoStartedCallback = null, bool enforceStreamLimit = true);

        /// <summary>
        /// Connects a handle to a fisheye channel 
        /// </summary>
        /// <param name="channel">Channel to connect</param>
        /// <param name="handle">Window backdrop</param>
        /// <param name="parameters">Fisheye settings</param>
        void StartFishEye(Channel channel, IntPtr handle, FisheyeParameters parameters);

        /// <summary>
        /// Stops a fisheye channel
        /// </summary>
        /// <param name="channel">Channel to stop</param>
        /// <param name="handle">Window backdrop</param>
        void StopFisheye(Channel channel, IntPtr handle);

        /// <summary>
        /// Gets the count of the active streams by stream type
        /// </summary>
        /// <param name="channel">Channel to get from</param>
        /// <param name="streamType">Type of stream, main or sub</param>
        /// <returns>Count of the active streams</returns>
        int CountStreamsOpen(Channel channel, StreamType streamType);

        /// <summary>
        /// Stops all active visualizations of a channel
        /// </summary>
        /// <param name="channel">Channel to stop from</param>
        /// <param name="handle">Window backdrop</param>
        /// <returns></returns>
        Task StopVisualization(Channel channel, IntPtr handle);

        /// <summary>
        /// Sets the zoom of a handle visualization
        /// </summary>
        /// <param name="handle">Window backdrop</param>
        /// <param name="x">Size X</param>
        /// <param name="y">Size Y</param>
        /// <param name="width">Size Width</param>
        /// <param name="height">Size Height</param>
        void SetZoom(IntPtr handle, double x, double y, double width, double height);

        /// <summary>
        /// Sets the zoom for a fisheye channel
        /// </summary>
        /// <param name="handle">Window backdrop</param>
        /// <param name="x">Position X</param>
        /// <param name="y">Position Y</param>
        /// <param name="zoomIn">Indicates whether is a zoom in or not</param>
        void SetFisheyeZoom(IntPtr handle, double x, double y, bool zoomIn);

        /// <summary>
        /// Moves a fisheye channel
        /// </summary>
        /// <param name="handle">Window backdrop</param>
        /// <param name="eptzData">Data of the eptz event</param>
        void MoveFisheye(IntPtr handle, EptzCommandParameter eptzData);

        /// <summary>
        /// Stops the movement of a fisheye channel
        /// </summary>
        /// <param name="handle">Window backdrop</param>
        /// <param name="eptzData">Data of the eptz event</param>
        void StopFisheyeMovement(IntPtr handle, EptzCommandParameter eptzData);

        /// <summary>
        /// Gets the resolution of a visualization handle
        /// </summary>
        /// <param name="handle">Window backdrop</param>
        /// <returns>Resolution</returns>
        Tuple<int, int> GetResolution(IntPtr handle);

        /// <summary>
        /// Starts the audio of a visualization
        /// </summary>
        /// <param name="handle">Window backdrop</param>
        void StartAudio(IntPtr handle);

        /// <summary>
        /// Stops the current visualization audio
        /// </summary>
        void StopAudio();

        /// <summary>
        /// Sets the volume of an audio visualization
        /// </summary>
        /// <param name="handle">Window backdrop</param>
        /// <param name="volume">Volume level</param>
        void SetVolume(IntPtr handle, int volume);

        /// <summary>
        /// Gets the current volume of a visualization
        /// </summary>
        /// <param name="handle">Window backdrop</param>
        /// <returns>Volume level</returns>
        int GetVolume(IntPtr handle);
        /// <summary>
        /// Sets the volume of a visualization as an adjusted level, next to SetVolume, which takes
        /// the raw level.
        /// </summary>
        void SetAdjustedVolume(IntPtr handle, int volume);
        /// <summary>
        /// Slows the current playback; returns false when the speed could not be changed.
        /// </summary>
        bool SlowPlayBack();
        /// <summary>
        /// Speeds up the current playback; returns false when the speed could not be changed.
        /// </summary>
        bool FastPlayBack();

        /// <summary>
        /// Sets the visual effect of a visualization
        /// </summary>
        /// <param name="handle">Window backdrop</param>
        /// <param name="visualEffect">Effect object to set</param>
        void SetVideoEffect(IntPtr handle, VisualEffect visualEffect);

        /// <summary>
        /// Gets the visual effect of a visualization
        /// </summary>
        /// <param name="handle">Window backdrop</param>
        /// <returns>Visual effect object</returns>
        VisualEffect GetVideoEffect(IntPtr handle);

        /// <summary>
        /// Resets the visual effect of a visualization
        /// </summary>
        /// <param name="handle">Window backdrop</param>
        void ResetVideoEffect(IntPtr handle);
        /// <summary>
        /// Check P2p is active.
        /// </summary>
        /// <param name="deviceId">Device Id to check</param>
        /// <returns>True if p2p is active, False Otherwise.</returns>
        Task<bool> IsP2pActive(long deviceId);

        /// <summary>
        /// Disconnects a device
        /// </summary>
        /// <param name="device">Device to disconnect</param>
        /// <returns></returns>
        Task<Model.Devices.Device> DisconnectionDeviceAsync(Model.Devices.Device device);

        /// <summary>
        /// Disconnects a device
        /// </summary>
        /// <param name="device">Device to disconnect</param>
        /// <param name="isSync">USed for class synchronization, not used anymore</param>
        /// <returns></returns>
        Task<Model.Devices.Device> DisconnectDeviceAsync(Model.Devices.Device device, bool isSync = false);

        /// <summary>
        /// Disconnects a list of devices
        /// </summary>
        /// <param name="deviceList">List of devices to disconnect</param>
        /// <returns></returns>
        Task<List<Model.Devices.Device>> DisconnectAllAsync(List<Model.Devices.Device> deviceList);

        /// <summary>
        /// Disconnects a device
        /// </summary>        
        /// <param name="device">Device to disconnect</param>
        /// <param name="isSync">USed for class synchronization, not used anymore</param>
        /// <param name="isConnectionLost">Indicates that the device connection was lost</param>
        /// <returns></returns>
        Model.Devices.Device DisconnectDevice(Model.Devices.Device device, bool isSync = false, bool isConnectionLost = false);

        /// <summary>
        /// Updates the device channels name
        /// </summary>
        /// <param name="device">Device to update names from</param>
        void UpdateDeviceChannelsName(Model.Devices.Device device);

        /// <summary>
        /// Updates the device channels name
        /// </summary>
        /// <param name="device">Device to update names from</param>
        Task UpdateDeviceChannelsNameAsync(Model.Devices.Device device);

        /// <summary>
        /// Sets up the channel name
        /// </summary>
        /// <param name="channel">Channel to set up</param>
        /// <param name="newChannelName">New channel name to name the channel</param>
        bool SetupChannelName(Channel channel, string newChannelName);

        /// <summary>
        /// Sets up the channel name
        /// </summary>
        /// <param name="channel">Channel to set up</param>
        bool SetupChannelName(Channel channel);

        /// <summary>
        /// Connects all devices of a given list and starts receiving status updates every second.
        /// </summary>
        /// <param name="deviceList">Devices to be connected.</param>
        /// <param name="cancellationToken">Token used to cancel the command.</param>
        Task<List<Model.Devices.Device>> ConnectAllAsync(List<Model.Devices.Device> deviceList, CancellationToken cancellationToken);

        /// <summary>
        /// Executes PTZ movement on device.
        /// </summary>
        /// <param name="device">Device where ptz movement will be executed.</param>
        /// <param name="channel">Channel where ptz movement will be executed.</param>
        /// <param name="ptzOperation">Object with desired operation.</param>
        void ExecutePtzOperation(Model.Devices.Device device, Channel channel, PtzOperation ptzOperation);

        /// <summary>
        /// Starts an open stream if the current status is different than the one asked.
        /// </summary>
        /// <param name="channel">Channel to get talk status from</param>
        /// <param name="isByChannel">State of bidirectional talk of a channel, used instead of device</param>
        /// <returns>True on success, false otherwise.</returns>
        bool StartBidirectionalAudio(Channel channel, bool isByChannel = true);

        /// <summary>
        /// Stops an open stream if dictionary has data.
        /// </summary>
        /// <param name="device">Device to stop bidirectional audio from</param>
        void StopBidirectionalAudio(Model.Devices.Device device);

        /// <summary>
        /// Starts drawing motion detection lines on a channel visualization 
        /// </summary>
        /// <param name="handle">Window backdrop</param>
        /// <param name="lineProperties">Lines properties</param>
        /// <param name="width">Drawbox width</param>
        /// <param name="height">Drawbox height</param>
        void StartDrawLine(IntPtr handle, LineProperties lineProperties, double width, double height);

        /// <summary>
        /// Stops drawing motion detection lines on a channel visualization 
        /// </summary>
        /// <param name="handle">Window backdrop</param>
        void StopDrawLine(IntPtr handle);

        /// <summary>
        /// Starts drawing motion detection rectangle on a channel visualization 
        /// </summary>
        /// <param name="handle">Window backdrop</param>
        /// <param name="lineProperties">Rectangle properties</param>
        /// <param name="width">Drawbox width</param>
        /// <param name="height">Drawbox height</param>
        void StartDrawRectangle(IntPtr handle, RectangleProperties lineProperties, double width, double height);

        /// <summary>
        /// Stops drawing motion detection rectangle on a channel visualization 
        /// </summary>
        /// <param name="handle">Window backdrop</param>
        void StopDrawRectangle(IntPtr handle);

        /// <summary>
        /// Add text on a video
        /// </summary>
        /// <param name="handle">Window backdrop</param>
        /// <param name="text">information to show</param>
        void AddTextDraw(IntPtr handle, ITextRectangle text);

        /// <summary>
        /// Clears the drawn text
        /// </summary>
        /// <param name="handle">Window backdrop</param>
        void ClearTextDraw(IntPtr handle);

        /// <summary>
        /// Turns plot drawing on or off while a handle is zoomed; the channel is optional and
        /// defaults to null.
        /// </summary>
        void SetPlotsOnZoom(IntPtr handle, bool enable, Channel channel = null);

        /// <summary>
        /// Initializes an desired visualization and starts playing it
        /// </summary>
        /// <param name="handle">Window backdrop</param>
        /// <param name="channel">Channel to get playback from</param>
        /// <param name="startDate">Playback start date</param>
        /// <param name="endDate">Playback end date</param>
        /// <param name="recordFiles">List of playback files to play</param>
        /// <param name="fisheyeParameters">Indicates that is a fisheye camera</param>
        /// <param name="isPlayingBackwards">Indicates the playback direction</param>
        /// <param name="streamType">Type of stream, main or sub</param>
        /// <param name="UpdateTimeCallback">Callback to indicate time update from playback</param>
        Task StartExternalPlayback(IntPtr handle, Channel channel, DateTime startDate, DateTime endDate,
            List<RecordFile> recordFiles, FisheyeParameters fisheyeParameters = null,
            bool isPlayingBackwards = false, StreamType streamType = StreamType.Sub, Action<DateTime> UpdateTimeCallback = null);

        /// <summary>
        /// Stops the external playback session of a handle
        /// </summary>
        /// <param name="channel">Channel to stop from</param>
        /// <param name="handle">Window backdrop</param>
        Task StopExternalPlayback(Channel channel, IntPtr handle);

        /// <summary>
        /// Starts an playback to reproduce a LBD or a LBK file 
        /// </summary>
        /// <param name="handle">Window backdrop</param>
        /// <param name="video">File model to playback</param>
        /// <param name="endCallback">Callback to exec when playback ends</param>
        /// <param name="fisheyeParameters">Indicates if is a fisheye playback</param>
        /// <param name="isPlayingBackwards">Indicates playback direction</param>
        /// <param name="UpdateTimeCallback">Callback to notify time change</param>
        /// <param name="isSeekingValidate">Used to validate seeking within file</param>
        Task StartLocalPlayback(IntPtr handle, Video video, Action endCallback, FisheyeParameters fisheyeParameters = null,
            bool isPlayingBackwards = false, Action<DateTime> UpdateTimeCallback = null, bool isSeekingValidate = false);

        /// <summary>
        /// Stops a LBD or LBK playback session
        /// </summary>
        /// <param name="handle">Window backdrop</param>
        /// <param name="video">File playback model</param>
        Task StopLocalPlayback(IntPtr handle, Video video);

        /// <summary>
        /// Sets a time to a local playback session
        /// </summary>
        /// <param name="handle">Window backdrop</param>
        /// <param name="video">File playback model</param>
        /// <param name="setTime">Time to set</param>
        bool SetLocalPlaybackTime(IntPtr handle, Video video, DateTime setTime);

        /// <summary>
        /// Resumes a local file playback
        /// </summary>
        /// <param name="handle">Window backdrop</param>
        bool PlayLocalPlayback(IntPtr handle);

        /// <summary>
        /// Searches for reachings in grid items
        /// </summary>
        /// <param name="channel">Channel to search in</param>
        /// <param name="startDate">Date starting search</param>
        /// <param name="endDate">Date ending search</param>
        /// <param name="cancellationToken">Token to cancel opertion</param>
        Task<List<MotionDetectionInformation>> GetSmartSearchFrames(Channel channel, DateTime startDate, DateTime endDate, CancellationToken cancellationToken);

        /// <summary>
        /// Waits intil reproduction starts
        /// </summary>
        /// <param name="channel">Channel to wait for playback</param>
        /// <param name="cancellationToken">Tokento cancel operation</param>
        Task WaitReproductionStarted(Channel channel, CancellationToken cancellationToken);

        /// <summary>
        /// Plays a given handle backwards
        /// </summary>
        /// <param name="handle">Window backdrop</param>
        /// <param name="playBackwards">Playback direction</param>
        /// <returns>True on success, False otherwise</returns>
        bool ReversePlayback(IntPtr handle, bool playBackwards);

        /// <summary>
        /// Plays the entire multiple channel playback group backwards
        /// </summary>
        /// <param name="isPlayBackwards">Playback direction</param>
        bool ReversePlaybackGroup(bool isPlayBackwards);

        /// <summary>
        /// Pauses or resumes an external playback of a handle
        /// </summary>
        /// <param name="handle">Window backdrop</param>
        /// <param name="isPause">Pause or resume</param>
        /// <param name="channel">Channel to pause external playback</param>
        void PauseOrResumePlayback(IntPtr handle, bool isPause, Channel channel = null);

        /// <summary>
        /// Steps through an external playback session
        /// </summary>
        /// <param name="channel">Channel to step from</param>
        /// <param name="handle">window backdrop</param>
        void StepExternalPlayback(Channel channel, IntPtr handle);

        /// <summary>
        /// Steps back through an external playback session
        /// </summary>
        /// <param name="channel">Channel to make the step back from</param>
        /// <param name="handle">Window backdrop</param>
        void StepBackwardsExternalPlayback(Channel channel, IntPtr handle);

        /// <summary>
        /// Sets an external playback speed
        /// </summary>
        /// <param name="channel">Channel to set playback speed</param>
        /// <param name="handle">Window backdrop</param>
        /// <param name="speed">Playback speed</param>
        /// <param name="direction">Direction of playback</param>
        /// <param name="repeatSetSpeed">Indicates that the setspeed is repeating</param>
        void SetExternalPlaybackSpeed(Channel channel, IntPtr handle, float speed, int direction, bool repeatSetSpeed);

        /// <summary>
        /// Gets the time played in an external playback session
        /// </summary>
        /// <param name="channel">Channel to get played time from</param>
        /// <returns>Number of seconds played</returns>
        uint GetPlayedTime(Channel channel);

        /// <summary>
        /// Searches for all files recorded in the desired dates and filtering by selected file types
        /// </summary>
        /// <param name="channel">Channel to search files in</param>
        /// <param name="startDate">Start date for searching</param>
        /// <param name="endDate">End data for searching</param>
        /// <param name="recordFileTypes">Types of files to search for</param>
        /// <param name="cancellationToken">Token to cancel operation</param>
        /// <param name="streamType">Type of stream, main or sub</param>
        Task<List<RecordFile>> GetRecordFileList(Channel channel, DateTime startDate, DateTime endDate,
            List<RecordFileType> recordFileTypes, CancellationToken cancellationToken, StreamType streamType);

        /// <summary>
        /// Searches for all dates that have file records in selected day interval, filtering by file types
        /// </summary>
        /// <param name="channel">Channel to search from</param>
        /// <param name="startDate">Start date for searching</param>
        /// <param name="endDate">End data for searching</param>
        /// <param name="recordFileTypes">Types of files to search for</param>
        /// <param name="cancellationToken">Token to cancel operation</param>
        /// <param name="bypassDateList">Dates list to bypass</param>
        Task<List<DateTime>> GetDateListWithRecords(Channel channel, DateTime startDate, DateTime endDate,
            List<RecordFileType> recordFileTypes, CancellationToken cancellationToken, List<DateTime> bypassDateList);

        /// <summary>
        /// Searches for files that have records in the given dates
        /// </summary>
        /// <param name="channel">Channel to search records from</param>
        /// <param name="startDate">Start date for searching</param>
        /// <param name="endDate">End data for searching</param>
        /// <param name="cancellationToken">Token to cancel operation</param>
        /// <param name="streamType">Type of stream, main or sub</param>
        Task<bool> DateSpanHasRecords(Channel channel, DateTime startDate, DateTime endDate, CancellationToken cancellationToken, StreamType streamType);

        /// <summary>
        /// Searches for files that have records in a given date
        /// </summary>
        /// <param name="channel">Channel to search from</param>
        /// <param name="date">Date to search records for</param>
        /// <param name="cancellationToken">Token to cancel operation</param>
        /// <param name="streamType">Type of stream, main or sub</param>
        Task<bool> DateHasRecords(Channel channel, DateTime date, CancellationToken cancellationToken, StreamType streamType);

        /// <summary>
        /// Starts the download of a select range of time of a file
        /// </summary>
        /// <param name="device">Device to download from</param>
        /// <param name="channel">Channel to download</param>
        /// <param name="startDate">Start date to download</param>
        /// <param name="endDate">End date to download</param>
        /// <param name="streamType">Type of stream, main or sub</param>
        /// <param name="filePath">Destination path of file</param>
        /// <param name="fileName">Name of file</param>
        /// <returns>File model to track the download and control the video</returns>
        Task<Video> StartPlaybackDownloadByTime(Model.Devices.Device device, Channel channel, DateTime startDate, DateTime endDate, StreamType streamType,
            string filePath, string fileName);

        /// <summary>
        /// Stops the playback download and gets the progress
        /// </summary>
        /// <param name="video">File playback model to stopand get progress</param>
        /// <returns>True on success, False otherwise</returns>
        Task<bool> StopDownloadPlayback(Video video);

        /// <summary>
        /// Grabs a photo of a visualization
        /// </summary>
        /// <param name="handle">Handle window to grab photo from</param>
        /// <param name="channel">Channel to take photo from</param>
        /// <param name="basePath">Path to save photo</param>
        /// <returns>File model</returns>
        Photo CreatePhoto(IntPtr handle, Channel channel, string basePath);

        /// <summary>
        /// Grabs a triple photo of a visualization with name & timestamp at 1 seconds, 3 seconds and 5 seconds
        /// </summary>
        /// <param name="handle">Handle window to grab photo from</param>
        /// <param name="channel">Channel to take photo from</param>
        /// <param name="basePath">Path to save photo</param>
        /// <returns>File model</returns>
        Task<List<string>> CreateTriplePhotos(IntPtr handle, Channel channel, string basePath);

        /// <summary>
        /// Cleanups the SDKs and it's references
        /// </summary>
        void CleanupSDK();
        /// <summary>
        /// To notify the current download
        /// </summary>
        event EventHandler<VideoChangedArgs> DownloadingVideoChanged;

        /// <summary>
        /// to notify the current action 
        /// </summary>
        event EventHandler ConvertingVideoChanged;

        /// <summary>
        /// Convertes 1 dav file to .mp4
        /// </summary>
        /// <param name="video">Video to convert</param>
        /// <param name="sourcePath">File path</param>
        /// <param name="destinationPath">Destination path</param>
        /// <param name="cancellationToken">CancellationToken</param>
        bool ConvertDavToMP4(Video video, string sourcePath, string destinationPath, CancellationToken cancellationToken);

        /// <summary>
        /// Convertes multiple .dav files to .mp4 in one file
        /// </summary>
        /// <param name="sourceVideos">Videos to convert</param>
        /// <param name="destinationVideo">Destination Video</param>
        /// <param name="cancellationToken">CancellationToken</param>
        /// <param name="isCanceled">Indicates that export has to be cancelled</param>
        bool ConvertDavToMP4(List<Video> sourceVideos, Video destinationVideo, CancellationToken cancellationToken, out bool isCanceled);

        /// <summary>
        /// Gets the alarm out of a device
        /// </summary>
        /// <param name="device">Device to get alarm out </param>
        void UpdateAlarmOut(Model.Devices.Device device);

        /// <summary>
        /// Sets a trigger on alarm out of a device
        /// </summary>
        /// <param name="alarmChannel">AlarmOut trigger to set</param>
        /// <param name="isTrigger">Indicates whether it is on or off</param>
        bool SetAlarmOut(AlarmChannel alarmChannel, bool isTrigger);

        /// <summary>
        /// Starts manual recording of a channel
        /// </summary>
        /// <param name="channel">Channel to make record</param>
        /// <param name="filePath">Path to download</param>
        /// <param name="fileName">Name of video</param>
        /// <param name="streamType">Type of stream, main or sub</param>
        Video StartManualRecording(Channel channel, string filePath, string fileName, StreamType streamType, Action videoReadyCallback = null);

        /// <summary>
        /// Stops manual recording of a video file
        /// </summary>
        /// <param name="video">File playback to stop download</param>
        void StopManualRecording(Video video);


        /// <summary>
        /// Starts an alarm recording
        /// </summary>
        /// <param name="video">File playback model to record alarm on</param>
        /// <param name="streamType">Type of stream, main or sub</param>
        Task StartAlarmRecording(Video video, StreamType streamType);

        /// <summary>
        /// Stops an alarm recording
        /// </summary>
        /// <param name="video">File playback model to stop alarm from</param>
        Task StopAlarmRecording(Video video);

        /// <summary>
        /// Updates the device alarm input attributes
        /// </summary>
        /// <param name="device">Device to update attributes</param>
        Task UpdateAlarmInputAttributesAsync(Model.Devices.Device device);

        #region Channe Recording

        /// <summary>
        /// Starts channel recording
        /// </summary>
        /// <param name="video">File playback to start recording</param>
        Task StartChannelRecording(Video video);

        /// <summary>
        /// Stops channel recording
        /// </summary>
        /// <param name="video">File playback to stop recording</param>
        Task<bool> StopChannelRecording(Video video);

        /// <summary>
        /// Takes a photo of a channel
        /// </summary>
        /// <param name="video">File playback to take the photo from</param>
        bool TakeSnapshotRecording(Video video);
        /// <summary>
        /// Takes a snapshot from a recorded video file at videoSrc and writes it to photoSrc;
        /// returns false on failure.
        /// </summary>
        bool GetSnapshotDav(string videoSrc, string photoSrc);
        #endregion

        /// <summary>
        /// Gets the number of live visualization streams open right now, across all channels.
        /// </summary>
        int GetOpenVisualizationStreams();

        /// <summary>
        /// Gets the current device time
        /// </summary>
        /// <param name="device">Device to get time from</param>
        bool CheckDeviceTime(Model.Devices.Device device, bool shouldFix);
        /// <summary>
        /// Reads the clock of a device; CheckDeviceTime above compares it and may correct it when
        /// shouldFix is true.
        /// </summary>
        DateTime GetDeviceTime(Model.Devices.Device device);

        /// <summary>
        /// Synchronizes single device time with UTC time
        /// </summary>
        /// <param name="device">Device to synchronize</param>
        void SynchronizeDeviceTime(Model.Devices.Device device);

        /// <summary>
        /// Synchronizes all devices time with UTC time
        /// </summary>
        void SynchronizeDeviceTime();

        /// <summary>
        /// Applies the application system settings to the SDK layer.
        /// </summary>
        void SetSystemSettings(SystemSettings settings);
        /// <summary>
        /// Get sdk version
        /// </summary>
        /// <returns></returns>
        int GetSDKVersion();
        /// <summary>
        /// Applies the chosen network capacity option, which can bound how many streams may be
        /// opened.
        /// </summary>
        void SetNetworkCapacity(ValvoTec.Model.Settings.NetworkCapacityOptions networkCapacity);
        /// <summary>
        /// Gets the network settings of a device
        /// </summary>
        /// <param name="device">Device to get netwrok settings from</param>
        /// <returns>Network settings model</returns>
        DeviceSettings.NetworkSettings GetNetworkSettings(Model.Devices.Device device);

        /// <summary>
        /// Sets up the network settings of a device
        /// </summary>
        /// <param name="device">Device to set up settings in</param>
        /// <param name="settings">Settings to set up</param>
        /// <returns>True on success, False otherwise</returns>
        bool SetNetworkSettings(Model.Devices.Device device, DeviceSettings.NetworkSettings settings);
        /// <summary>
        /// Tells whether the last SDK call failed with a network error, so callers can tell it
        /// apart from a rejected setting.
        /// </summary>
        bool IsNetworkError();

        /// <summary>
        /// Reads the device's DVRIP settings into the shared network settings model.
        /// </summary>
        DeviceSettings.NetworkSettings GetDvripSettings(Model.Devices.Device device);
        /// <summary>
        /// Writes the DVRIP fields of the network settings model to the device; true on success.
        /// </summary>
        bool SetDvripSettings(Model.Devices.Device device, DeviceSettings.NetworkSettings settings);

        /// <summary>
        /// Reads the device's DDNS settings into the shared network settings model.
        /// </summary>
        DeviceSettings.NetworkSettings GetDdnsSettings(Model.Devices.Device device);
        /// <summary>
        /// Writes the DDNS fields of the network settings model to the device; true on success.
        /// </summary>
        bool SetDdnsSettings(Model.Devices.Device device, DeviceSettings.NetworkSettings settings);

        /// <summary>
        /// Reads the device's access filter settings into the shared network settings model.
        /// </summary>
        DeviceSettings.NetworkSettings GetAccessFilterSettings(Model.Devices.Device device);
        /// <summary>
        /// Writes the access filter fields of the network settings model to the device; true on
        /// success.
        /// </summary>
        bool SetAccessFilterSettings(Model.Devices.Device device, DeviceSettings.NetworkSettings settings);

        /// <summary>
        /// Gets the email info from device
        /// </summary>
        /// <param name="device">Device to get info from</param>
        /// <returns>Email info model</returns>
        DeviceSettings.NetworkSettings GetEmailSettings(Model.Devices.Device device);

        /// <summary>
        /// Sets up the device email information
        /// </summary>
        /// <param name="device">Device to set up</param>
        /// <param name="settings">Email settings to set up</param>
        /// <returns>True on success, False otherwise</returns>
        bool SetEmailSettings(Model.Devices.Device device, DeviceSettings.NetworkSettings settings);

        /// <summary>Tests the email settings configured</summary>    
        /// <param name="device">Device to test</param>
        /// <returns>True on success, False otherwise</returns>
        bool SMTPEmailTest(Model.Devices.Device device);

        /// <summary>
        /// Reads the device's multicast settings into the shared network settings model.
        /// </summary>
        DeviceSettings.NetworkSettings GetMulticastSettings(Model.Devices.Device device);
        /// <summary>
        /// Writes the multicast fields of the network settings model to the device; true on
        /// success.
        /// </summary>
        bool SetMulticastSettings(Model.Devices.Device device, DeviceSettings.NetworkSettings settings);

        /// <summary>
        /// Gets the RTSP port the device listens on.
        /// </summary>
        Task<int> GetRTSPPort(Model.Devices.Device device);

        /// <summary>
        /// Builds the RTSP URLs of the device's streams.
        /// </summary>
        IEnumerable<string> GetRtspUrlList(Model.Devices.Device device);


        /// <summary>
        /// Reads the PTZ control settings of a channel.
        /// </summary>
        DeviceSettings.PTZControlSettings GetPtzControlSettings(Channel channel);
        /// <summary>
        /// Writes the PTZ control settings of a channel; true on success.
        /// </summary>
        bool SetPtzControlSettings(Channel channel, DeviceSettings.PTZControlSettings settings);

        /// <summary>
        /// Reads a channel's image settings, using the same model as the live video effect.
        /// </summary>
        VisualEffect GetImageSettings(Channel channel);
        /// <summary>
        /// Writes a channel's image settings; true on success.
        /// </summary>
        bool SetImageSettings(Channel channel, VisualEffect settings);


        /// <summary>
        /// Gets the video loss settings settings of a device
        /// </summary>
        /// <param name="channel">Device to get video loss settings from</param>
        /// <returns>Video loss settings model</returns>
        DeviceSettings.IvsSettings GetVideoLossSettings(Channel channel);

        /// <summary>
        /// Sets up the video loss settings settings of a device
        /// </summary>
        /// <param name="channel">Device to set up video loss settings in</param>
        /// <param name="settings">Video loss settings to set up</param>
        /// <returns>True on success, False otherwise</returns>
        bool SetVideoLossSettings(Channel channel, DeviceSettings.IvsSettings settings);

        /// <summary>
        /// Gets the camera masking settings settings of a device
        /// </summary>
        /// <param name="channel">Device to get camera masking settings from</param>
        /// <returns>Camera masking settings model</returns>
        DeviceSettings.IvsSettings GetCameraMaskingSettings(Channel channel);

        /// <summary>
        /// Sets up the camera masking settings settings of a device
        /// </summary>
        /// <param name="channel">Device to set up camera masking settings in</param>
        /// <param name="settings">Camera masking settings to set up</param>
        /// <returns>True on success, False otherwise</returns>
        bool SetCameraMaskingSettings(Channel channel, DeviceSettings.IvsSettings settings);

        /// <summary>
        /// Gets the motion detection settings settings of a device
        /// </summary>
        /// <param name="channel">Device to get motion detection settings from</param>
        /// <returns>Motion detection settings model</returns>
        DeviceSettings.IvsSettings GetMotionDetectionSettings(Channel channel);

        /// <summary>
        /// Sets up the motion detection settings settings of a device
        /// </summary>
        /// <param name="channel">Device to set up motion detection settings in</param>
        /// <param name="settings">Motion detection settings to set up</param>
        /// <returns>True on success, False otherwise</returns>
        bool SetMotionDetectionSettings(Channel channel, DeviceSettings.IvsSettings settings);

        #region SmartAudio
        /// <summary>
        /// Gets the Smart Audio settings of a device
        /// </summary>
        /// <param name="channel">Device to get Smart Audio settings from</param>
        /// <returns>Smart Audio settings model</returns>
        DeviceSettings.IvsSettings GetSmartAudioSettings(Channel channel);

        /// <summary>
        /// Sets up the Smart Audiosettings of a device
        /// </summary>
        /// <param name="channel">Device to set up Smart Audio settingss in</param>
        /// <param name="settings">Smart Audiosettings to set up</param>
        /// <returns>True on success, False otherwise</returns>
        bool SetSmartAudioSettings(Channel channel, DeviceSettings.IvsSettings settings);
        /// <summary>
        /// Gets the Smart Audio settings of a device
        /// </summary>
        /// <param name="channel">Device to get Smart Audio settings from</param>
        /// <returns>Smart Audio settings model</returns>
        DeviceSettings.IvsSettings GetSmartFacialSettings(Channel channel);

        /// <summary>
        /// Sets up the Smart Audiosettings of a device
        /// </summary>
        /// <param name="channel">Device to set up Smart Audio settingss in</param>
        /// <param name="settings">Smart Audiosettings to set up</param>
        /// <returns>True on success, False otherwise</returns>
        bool SetSmartFacialSettings(Channel channel, DeviceSettings.IvsSettings settings);
        #endregion

        /// <summary>
        /// Takes a picture of a device to pull from an operation like Email alarm
        /// </summary>
        /// <param name="device">Device to take picture from</param>
        /// <param name="channel">Device channel to take picture from</param>
        /// <param name="quality">Quality of picture</param>
        /// <param name="imageSize">Image size</param>
        /// <param name="mode">Operation mode to take picture</param>
        /// <param name="interval">Take picture interval</param>
        /// <param name="callBack"></param>
        /// <returns>True on success, False otherwise</returns>
        bool SnapPicture(Model.Devices.Device device, Channel channel, DeviceSettings.Enums.QualityType quality, uint imageSize, int mode, uint interval, Action<Bitmap> callBack);

        /// <summary>
        /// Gets the settings for an specific alarm of a device
        /// </summary>
        /// <param name="device">Device to get from</param>
        /// <param name="alarmChannel">Alarm channel to configure</param>
        /// <returns>Alarm settings model</returns>
        DeviceSettings.AlarmItem GetAlarmSettings(Model.Devices.Device device, int alarmChannel);

        /// <summary>
        /// Sets up the settings for an specific alarm of a device
        /// </summary>
        /// <param name="device">Device to setup</param>
        /// <param name="alarmItem">Alarm settings to set up</param>
        /// <returns>True on success, False otherwise</returns>
        bool SetAlarmSettings(Model.Devices.Device device, DeviceSettings.AlarmItem alarmItem);

        /// <summary>
        /// Renames one alarm of a device, keeping its other alarm settings as they are.
        /// </summary>
        bool SetAlarmName(Model.Devices.Device device, DeviceSettings.AlarmItem alarmItem);
        /// <summary>
        /// Gets the video recording plan settings of a device
        /// </summary>
        /// <param name="channel">Device to get from</param>
        /// <returns>Video recording plan settings model</returns>
        DeviceSettings.RecordingSettings GetRecordingPlanSettings(Channel channel);

        /// <summary>
        /// Sets up the video recording plan settings of a device
        /// </summary>
        /// <param name="channel">Device to set up the video recording plan settings</param>
        /// <param name="settings">Video recording plan settings to set up</param>
        /// <returns>True on success, False otherwise</returns>
        bool SetRecordingPlanSettings(Channel channel, DeviceSettings.RecordingSettings settings);

        /// <summary>
        /// Gets the video recording control settings of a device
        /// </summary>
        /// <param name="channel">Device to get from</param>
        /// <returns>Video recording control settings model</returns>
        DeviceSettings.RecordingSettings GetRecordingControlSettings(Channel channel);

        /// <summary>
        /// Sets up the video recording control settings of a device
        /// </summary>
        /// <param name="channel">Device to set up the video recording control settings</param>
        /// <param name="settings">Video recording control settings to set up</param>
        /// <returns>True on success, False otherwise</returns>
        bool SetRecordingControlSettings(Channel channel, DeviceSettings.RecordingSettings settings);

        /// <summary>
        /// Gets the devices accounts current configuration
        /// </summary>
        /// <param name="device">Device to get information from</param>
        /// <returns>The account configuration model</returns>
        DeviceSettings.AccountSettings GetDeviceAccountSettings(Model.Devices.Device device);

        /// <summary>
        /// Creates a new user account
        /// </summary>
        /// <param name="device">Device to create account on</param>
        /// <param name="userInfo">User information</param>
        /// <returns>True on success, False otherwise</returns>
        bool CreateNewUser(Model.Devices.Device device, DeviceSettings.UserInfo userInfo);

        /// <summary>
        /// Edits a user account
        /// </summary>
        /// <param name="device">Device to edit</param>
        /// <param name="userInfo">User information to edit</param>
        /// <param name="newUserInfo"></param>
        /// <returns>True on success, False otherwise</returns>
        bool EditUser(Model.Devices.Device device, DeviceSettings.UserInfo userInfo, DeviceSettings.UserInfo newUserInfo);

        /// <summary>
        /// Edits a user account password
        /// </summary>
        /// <param name="device">Device to edit</param>
        /// <param name="oldUserInfo">User information before edit</param>
        /// <param name="newUserInfo">User information after edit</param>
        /// <returns>True on success, False otherwise</returns>
        bool EditUserPassword(Model.Devices.Device device, DeviceSettings.UserInfo oldUserInfo, DeviceSettings.UserInfo newUserInfo);

        /// <summary>
        /// Deletes a user account
        /// </summary> 
        /// <param name="device">Device to delete account from</param>
        /// <param name="userInfo">User information to delete</param>
        /// <returns>True on success, False otherwise</returns>
        bool DeleteUser(Model.Devices.Device device, DeviceSettings.UserInfo userInfo);


        /// <summary>
        /// Creates a new user group
        /// </summary>
        /// <param name="device">Device to create group on</param>
        /// <param name="groupInfo">TGroup information</param>
        /// <returns>True on success, False otherwise</returns>
        bool CreateNewUserGroup(Model.Devices.Device device, DeviceSettings.GroupInfo groupInfo);

        /// <summary>
        /// Edits a user group
        /// </summary>
        /// <param name="device">Device to edit</param>
        /// <param name="oldGroupInfo">Group information before edit</param>
        /// <param name="newGroupInfo">Group information after edit</param>
        /// <returns>True on success, False otherwise</returns>
        bool EditUserGroup(Model.Devices.Device device, DeviceSettings.GroupInfo oldGroupInfo, DeviceSettings.GroupInfo newGroupInfo);

        /// <summary>
        /// Deletes a user group
        /// </summary>
        /// <param name="device">Device to delete group from</param>
        /// <param name="groupInfo">Group information to delete</param>
        /// <returns>True on success, False otherwise</returns>
        bool DeleteUserGroup(Model.Devices.Device device, DeviceSettings.GroupInfo groupInfo);

        /// <summary>
        /// Gets the current encoder value for visualization of a device channel
        /// </summary>
        /// <param name="channel">Device to get from</param>
        /// <returns>Encoder model value</returns>
        DeviceSettings.EncoderDeviceSettings GetAudioVideoSettings(Channel channel);
        /// <summary>
        /// Fills in what the encoder can do for a channel, such as its allowed ranges and options,
        /// starting from the given settings.
        /// </summary>
        DeviceSettings.EncoderDeviceSettings GetAudioVideoCaps(Channel channel, DeviceSettings.EncoderDeviceSettings settings);
        /// <summary>
        /// Sets up the encoder value for visualization of a device channel
        /// </summary>
        /// <param name="channel">Device to set up encoder value</param>
        /// <param name="settings">Encoder value to set up</param>
        /// <returns></returns>
        bool SetAudioVideoSettings(Channel channel, DeviceSettings.EncoderDeviceSettings settings);

        /// <summary>
        /// Gets the current encoder value for a photo of a device channel
        /// </summary>
        /// <param name="channel">Channel to get from</param>
        /// <returns>Encoder mode value</returns>
        DeviceSettings.EncoderDeviceSettings GetPhotoSettings(Channel channel);
        /// <summary>
        /// Sets up the encoder value for a photo of a device channel
        /// </summary>
        /// <param name="channel">Channel to set up encoder model values</param>
        /// <param name="encoderDeviceSettings">Encoder values to set up</param>
        /// <returns>True on success, False otherwise</returns>
        bool SetPhotoSettings(Channel channel, DeviceSettings.EncoderDeviceSettings encoderDeviceSettings);

        /// <summary>
        /// Reads the overlap settings of a channel's encoder.
        /// </summary>
        DeviceSettings.EncoderDeviceSettings GetOverlapSettings(Channel channel);
        /// <summary>
        /// Writes the overlap settings of a channel; returns a result code instead of a bool, so
        /// more than plain success or failure can be reported.
        /// </summary>
        Enums.DeviceSettingsResult SetOverlapSettings(Channel channel, DeviceSettings.EncoderDeviceSettings settings);
        /// <summary>
        /// Reads the overlay settings of a channel.
        /// </summary>
        DeviceSettings.OverlaySettings GetOverlaySettings(Channel channel);

        /// <summary>
        /// Gets the current settings configuration for storage nonexistent
        /// </summary>
        /// <param name="device">Device to get from</param>
        /// <returns>Storage nonexistent settings model</returns>
        DeviceSettings.AbnormalitySettings GetStorageNonexistentSettings(Model.Devices.Device device);

        /// <summary>
        /// Sets up the current settings configuration for storage nonexistent
        /// </summary>
        /// <param name="device">Device to set up</param>
        /// <param name="settings">Storage nonexistent settings</param>
        /// <returns>True on success, False otherwise</returns>
        bool SetStorageNonexistentSettings(Model.Devices.Device device, DeviceSettings.AbnormalitySettings settings);

        /// <summary>
        /// Reads the device's low storage space abnormality settings.
        /// </summary>
        DeviceSettings.AbnormalitySettings GetStorageLowSpaceSettings(Model.Devices.Device device);

        /// <summary>
        /// Writes the low storage space abnormality settings; true on success.
        /// </summary>
        bool SetStorageLowSpaceSettings(Model.Devices.Device device, DeviceSettings.AbnormalitySettings settings);

        /// <summary>
        /// Reads the device's storage failure abnormality settings.
        /// </summary>
        DeviceSettings.AbnormalitySettings GetStorageFailureSettings(Model.Devices.Device device);

        /// <summary>
        /// Writes the storage failure abnormality settings; true on success.
        /// </summary>
        bool SetStorageFailureSettings(Model.Devices.Device device, DeviceSettings.AbnormalitySettings settings);

        /// <summary>
        /// Reads the device's network abort abnormality settings.
        /// </summary>
        DeviceSettings.AbnormalitySettings GetNetAbortSettings(Model.Devices.Device device);

        /// <summary>
        /// Writes the network abort abnormality settings; true on success.
        /// </summary>
        bool SetNetAbortSettings(Model.Devices.Device device, DeviceSettings.AbnormalitySettings settings);

        /// <summary>
        /// Reads the device's IP conflict abnormality settings.
        /// </summary>
        DeviceSettings.AbnormalitySettings GetIpConflictSettings(Model.Devices.Device device);

        /// <summary>
        /// Writes the IP conflict abnormality settings; true on success.
        /// </summary>
        bool SetIpConflictSettings(Model.Devices.Device device, DeviceSettings.AbnormalitySettings settings);

        /// <summary>
        /// Reads the device's local configuration maintenance settings.
        /// </summary>
        DeviceSettings.DeviceMaintenanceSettings GetLocalConfigurationSettings(Model.Devices.Device device);

        /// <summary>
        /// Writes the local configuration maintenance settings; true on success.
        /// </summary>
        bool SetLocalConfigurationSettings(Model.Devices.Device device, DeviceSettings.DeviceMaintenanceSettings settings);

        /// <summary>
        /// Reads the device's date and time maintenance settings.
        /// </summary>
        DeviceSettings.DeviceMaintenanceSettings GetHourDateSettings(Model.Devices.Device device);

        /// <summary>
        /// Writes the date and time maintenance settings; true on success.
        /// </summary>
        bool SetHourDateSettings(Model.Devices.Device device, DeviceSettings.DeviceMaintenanceSettings settings);


        /// <summary>
        /// Reads the device's RS232 settings.
        /// </summary>
        DeviceSettings.DeviceMaintenanceSettings GetRs232Settings(Model.Devices.Device device);
        /// <summary>
        /// Sets up the RS232 settings for a device (It may be POS or Console)
        /// </summary>
        /// <param name="device">Device to set up</param>
        /// <param name="settings">RS232 settings</param>
        /// <returns>True on success, False otherwise</returns>
        bool SetRs232Settings(Model.Devices.Device device, DeviceSettings.DeviceMaintenanceSettings settings);


        /// <summary>
        /// Self maintenance, version and disk settings of a device. Each Set call returns true on
        /// success.
        /// </summary>
        DeviceSettings.DeviceMaintenanceSettings GetSelfMaintenanceSettings(Model.Devices.Device device);
        bool SetSelfMaintenanceSettings(Model.Devices.Device device, DeviceSettings.DeviceMaintenanceSettings settings);
        DeviceSettings.DeviceMaintenanceSettings GetVersionSettings(Model.Devices.Device device);
        DeviceSettings.DiskManagementSettings GetLocalDiskSettings(Model.Devices.Device device);
        DeviceSettings.DiskManagementSettings GetRemoteDiskSettings(Model.Devices.Device device);
        bool SetRemoteDiskSettings(Model.Devices.Device device, DeviceSettings.DiskManagementSettings settings);
        DeviceSettings.RemoteDeviceSettings GetRemoteDeviceSettings(Model.Devices.Device device);
        /// <summary>
        /// Refreshes the list of remote devices attached to this device; it returns nothing, so the
        /// result has to be read elsewhere.
        /// </summary>
        void GetRemoteDevices(Model.Devices.Device device);

        /// <summary>
        /// Writes the remote device settings; true on success.
        /// </summary>
        bool SetRemoteDeviceSettings(Model.Devices.Device device, DeviceSettings.RemoteDeviceSettings settings);

        /// <summary>
        /// Gets the web settings value of a device, returned as an int.
        /// </summary>
        int GetWebSettings(Model.Devices.Device device);

        /// <summary>
        /// Formats a disk of a device
        /// </summary>
        /// <param name="device">Device to format disk on</param>
        /// <param name="diskNumber">Disk Number on the list</param>
        /// <returns>True on success, False otherwise</returns>
        bool FormatDisk(Model.Devices.Device device, int diskNumber);

        /// <summary>
        /// Sets up disk read write mode
        /// </summary>
        /// <param name="device">Device to set up disk mode on</param>
        /// <param name="diskNumber">Disk Number on the list</param>
        /// <returns>True on success, False otherwise</returns>
        bool SetDiskReadWriteMode(Model.Devices.Device device, int diskNumber);

        /// <summary>
        /// Sets up disk read only mode
        /// </summary>
        /// <param name="device">Device to set up disk mode on</param>
        /// <param name="diskNumber">Disk Number on the list</param>
        /// <returns>True on success, False otherwise</returns>
        bool SetDiskReadOnlyMode(Model.Devices.Device device, int diskNumber);

        /// <summary>
        /// Reboots a device
        /// </summary>
        /// <param name="device">Device to reboot</param>
        /// <returns>True on success, False otherwise</returns>
        bool RebootDevice(Model.Devices.Device device);

        /// <summary>
        /// Works out the bit rate options for a frame rate and a pixel count.
        /// </summary>
        DeviceSettings.BitRateOptions CalculateBitRateByFps(int fps, int pixelCount);

        /// <summary>
        /// Gets the log by date within a device
        /// </summary>
        /// <param name="device">Device to get log from</param>
        /// <param name="startDate">Start date for log</param>
        /// <param name="endDate">End date for log</param>
        /// <param name="deviceLogType">Type of log, System, Alarm or Recors</param>
        List<DeviceLogItem> GetDeviceLogByDate(Model.Devices.Device device, DateTime startDate, DateTime endDate, DeviceLogType deviceLogType);

        #region Settings

        /// <summary>
        /// Gets the web interface address of a device, to use on modal dialog
        /// </summary>
        /// <param name="device">Device to get address from</param>
        Task<string> GetAddressWebInterfaceDevice(Model.Devices.Device device);

        #endregion

        #region FirmwarUpgrade

        /// <summary>
        /// Starts a devices firmware upgrade from source File
        /// </summary>
        /// <param name="device">Device to upgrade</param>
        /// <param name="filePath">FWU Source</param>
        /// <returns>True on success, False otherwise</returns>
        bool StartFirmwareUpgradeFromFile(Model.Devices.Device device, string filePath);

        /// <summary>
        /// Checks if a firmware upgrade is possible from Device to update
        /// </summary>
        /// <param name="device">Device to check upgrade</param>
        /// <returns>True on success, False otherwise</returns>
        bool CheckFirmwareUpgradeFromDevice(Model.Devices.Device device);

        /// <summary>
        /// Starts a firmware upgrade from Device
        /// </summary>
        /// <param name="device">Device to start upgrade FWU</param>
        /// <returns>True on success, False otherwise</returns>
        bool StartFirmwareUpgradeFromDevice(Model.Devices.Device device);

        #endregion

        /// <summary>
        /// Checks whether the device with this id answers.
        /// </summary>
        bool PingDevice(long Id);

        /// <summary>
        /// Synchonizes the data of a device from another DB
        /// </summary>
        /// <param name="device">Device to sync</param>
        /// <param name="userName">User name to connect to device</param>
        /// <param name="password">Password to connect to device</param>
        /// <param name="cancellationToken">CancellationToken</param>
        Task<Model.Devices.Device> SyncDevice(Model.Devices.Device device, string userName, string password, CancellationToken cancellationToken);

        #region LPR

        /// <summary>
        /// Event to notify that LPR image has been downloaded to hard disk
        /// </summary>
        event EventHandler<EntityChangedEventArgs<Model.LicensePlate.LPREvent>> LPRPlateDownloadCompleted;

        /// <summary>
        /// Gets the LPR image from device
        /// </summary>
        /// <param name="lprEvent">Model where get information to recover image</param>
        /// <param name="path">Path to save lpr</param>
        string GetLPRPhoto(Model.LicensePlate.LPREvent lprEvent, string path);

        /// <summary>
        /// Callback to confirm the firmaware of the device is up to date
        /// </summary>
        bool GetFirmwareVerification();

        /// <summary>
        /// Gets the all LPR events from device
        /// </summary>
        /// <param name="channel">channel to get info from</param>
        /// <param name="startDate">Start date to search from</param>
        /// <param name="lprEventIgnoreList">List of events ignored by the user after deleting them from the view</param>
        /// <param name="cancellationToken">Controls the cancelation of the getting process</param>
        Task<List<Model.LicensePlate.LPREvent>> GetLPREvents(Channel channel, DateTime startDate, CancellationToken cancellationToken, List<Model.LicensePlate.LPREvent> lprEventIgnoreList = null);

        /// <summary>
        /// Download all the LPR Events with a license
        /// </summary>
        /// <param name="channel">Channel to download LPR events from</param>
        /// <param name="startDate">Start date of events</param>
        /// <param name="basePath">Path to save events</param>
        /// <param name="lprEventListToDownload">List with events to download</param>
        /// <param name="cancellationToken">Cancellation token to stop download operation</param>
        /// <returns>List of events with license and path to thumbnail</returns>
        Task<List<Model.LicensePlate.LPREvent>> DownloadLPREvents(Channel channel, DateTime startDate, string basePath, List<Model.LicensePlate.LPREvent> lprEventListToDownload, CancellationToken cancellationToken);

        /// <summary>
        /// Stop the LPR event search and download current cache of events to download
        /// </summary>
        void StopLPRDownload(Model.LicensePlate.LPRChannel lprChannel);
        #endregion

        #region FaceDetection

        /// <summary>
        /// Event to notify that Face Detection image has been downloaded to hard disk
        /// </summary>
        event EventHandler<EntityChangedEventArgs<Model.IVS.FaceDetection.FaceDetectionEvent>> FaceDetectionDownloadCompleted;

        /// <summary>
        /// Gets the LPR image from device
        /// </summary>
        /// <param name="faceEvent">Model where get information to recover image</param>
        string GetFaceDetectionPhoto(Model.IVS.FaceDetection.FaceDetectionEvent faceEvent);

        #endregion

        /// <summary>
        /// Gets the configuration of the motion detection of a device channel
        /// </summary>
        /// <param name="channel">Channel to get the configurations from</param>
        Model.MotionDetectionInformation GetVideoDetectConfig(Channel channel);

        /// <summary>
        /// Disposes the internal playback timer
        /// </summary>
        void DisposePlaybackTimer();

        #region FaceRecognition

        /// <summary>
        /// 创建一个新的人脸识别组
        /// </summary>
        /// <param name="faceRecognitionGroup"></param>
        /// <param name="device"></param>
        /// <param name="cancellationToken"></param>
        Task<bool> CreateFaceRecognitionGroup(Model.FaceRecognition.FaceRecognitionGroupInfo faceRecognitionGroup, Model.Devices.Device device, CancellationToken cancellationToken);

        /// <summary>
        /// 更新现有人脸识别组
        /// </summary>
        /// <param name="faceRecognitionGroup">人脸识别组信息</param>
        /// <param name="device">设备</param>
        /// <param name="cancellationToken"></param>
        Task<bool> UpdateFaceRecognitionGroup(Model.FaceRecognition.FaceRecognitionGroupInfo faceRecognitionGroup, Model.Devices.Device device, CancellationToken cancellationToken);

        /// <summary>
        /// 删除一个人脸识别组
        /// </summary>
        /// <param name="faceRecognitionGroup">人脸识别组信息</param>
        /// <param name="device">设备</param>
        /// <param name="cancellationToken"></param>
        Task<bool> DeleteFaceRecognitionGroup(Model.FaceRecognition.FaceRecognitionGroupInfo faceRecognitionGroup, Model.Devices.Device device, CancellationToken cancellationToken);

        /// <summary>
        /// 搜索人脸识别组
        /// </summary>
        /// <param name="device">搜索对象</param>
        /// <param name="cancellationToken"></param>
        /// <param name="szGroupId">指定要搜索的组id。为空则搜索所有组。</param>
        Task<IEnumerable<Model.FaceRecognition.FaceRecognitionGroupInfo>> SearchFaceRecognitionGroup(Model.Devices.Device device, CancellationToken cancellationToken, string szGroupId = null);

        /// <summary>
        /// 通过图片搜索
        /// </summary>
        /// <param name="channel">通道</param>
        /// <param name="startDate">开始时间</param>
        /// <param name="endDate">结束时间</param>
        /// <param name="similarity">相似度阈值，比对后，相似度不小于该值的人脸才会输出</param>
        /// <param name="imgBuffer">图片数据</param>
        /// <returns></returns>
        Task<List<Model.FaceRecognition.FaceRecognitionCandidateInfo>> SearchFaceByPicture(Channel channel, DateTime startDate, DateTime endDate, int similarity, byte[] imgBuffer);

        #endregion

        /// <summary>
        /// Starts listening for IVS events of the given trigger on a device; StopListenIVS below
        /// undoes it.
        /// </summary>
        void StartListenIVS(Model.Devices.Device device, IvsTrigger trigger);

        /// <summary>
        /// Stops listening for alarm events of a given Device.
        /// </summary>
        /// <param name="device">Device to stop listening for alarm events.</param>
        /// <param name="trigger">Ivs to stop listening</param>
        void StopListenIVS(Model.Devices.Device device, IvsTrigger trigger);

        #region PlaybackGroup

        /// <summary>
        /// Opens the playback group
        /// </summary>
        /// <returns>bool with function result</returns>
        bool OpenPlaybackGroup();

        /// <summary>
        /// Pauses or resumes the playback group
        /// </summary>
        /// <param name="pause">shhoud pause?</param>
        /// <returns>bool with function result</returns>
        bool PausePlayGroup(bool pause);

        /// <summary>
        /// Closes the current playback group
        /// </summary>
        /// <returns>bool for close playback result</returns>
        bool ClosePlaybackGroup();

        /// <summary>
        /// Removes a channel's handle from the playback group; true on success.
        /// </summary>
        bool RemoveChannelFromPlaybackGroup(IntPtr handler, Channel channel);

        /// <summary>
        /// Sets one speed for every stream in the playback group, with 1.0 as normal speed.
        /// </summary>
        bool SetPlaybackGroupSpeed(float fSpeed);

        /// <summary>
        /// Gets the latest firmware update info for a device.
        /// </summary>
        ValvoTec.Model.FirmwareUpdateInfo CheckFirmwareLastUpdate(Model.Devices.Device device);
        /// <summary>
        /// Stes the playback speed of the group with respect to a normal speed value of 1.0
        /// </summary>
        /// <returns></returns>
        bool StepPlaybackGroup();

        /// <summary>
        /// Adds a new channel with respective external playback stream to a given window handle of a playback group
        /// </summary>
        /// <param name="channel">Channel to be added to the playback group</param>
        /// <param name="handler">Window handle where external playback stream will be displayed</param>
        /// <param name="needPause"></param>
        /// <returns>bool with function result</returns>
        bool AddChannelToPlaybackGroup(Channel channel, IntPtr handler, bool needPause = false);
        #endregion


        /// <summary>
        /// Counts the LPR files of a channel from the start date on.
        /// </summary>
        int GetLPRTotalFiles(Channel channel, DateTime startDate);

        /// <summary>
        /// Replaces the list of devices that may register themselves with the ones given.
        /// </summary>
        void UpdateAutoRegisterDeviceList(List<Model.Devices.Device> deviceList);

        /// <summary>
        /// Gets the web interface address of an auto-registered device for the given connection
        /// type.
        /// </summary>
        Task<string> GetAddressWebInterfaceDeviceByRegister(Model.Devices.Device device, ConnectionType connectionType);

        /// <summary>
        /// Starts and stops the server that waits for devices to register themselves; both return
        /// true on success.
        /// </summary>
        bool StartListenRegisterServer();

        bool StopListenRegisterServer();

        /// <summary>
        /// Auto-register configuration of a single device, looked up by its id.
        /// </summary>
        Model.Devices.AutoRegisterDeviceModel GetAutoRegisterDeviceConfig(long deviceId);

        AutoRegisterDeviceConfigStatus SetAutoRegisterDeviceConfig(long deviceId, Model.Devices.AutoRegisterDeviceModel deviceInfo);

        /// <summary>
        /// Drops every device connected by auto-registration.
        /// </summary>
        void DisconnectRegisterDevices();

        /// <summary>
        /// Registration attempts from devices that are not allowed;
        /// UnauthorizedRegisterAttemptsChanged fires when this list changes.
        /// </summary>
        List<UnauthorizedRegisterAttempt> GetUnauthorizedRegisterAttempts();

        void ClearUnauthorizedRegisterAttempts();

        void RemoveUnauthorizedRegisterByItem(UnauthorizedRegisterAttempt unauthorizedRegister);

        /// <summary>
        /// Holds a device model as pending until its registration goes through.
        /// </summary>
        void SetPendingRegisterDevice(Model.Devices.AutoRegisterDeviceModel autoregisterDeviceModel);

        /// <summary>
        /// Adds or updates a single device in the auto-register list.
        /// </summary>
        void UpdateAutoRegisterDeviceList(Model.Devices.Device device);
    }
}
