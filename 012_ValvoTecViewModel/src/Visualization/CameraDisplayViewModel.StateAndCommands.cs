/*
 * Holds the state of one camera display and turns its commands into device-service calls, always
 * passing the display's channel and window handle. Showing a channel runs CloseChannel, then
 * ResetProperties, then StartVisualization. A non-null DisplayedStreamType marks a running live
 * stream, and the start and stop guards test it. Instant playback stops the live stream and sets
 * IsInstantPlaybackOn, which keeps StartVisualization from reopening the stream until
 * StopInstantPlayback returns to live. Device, stream and parent events refresh the stream, close
 * the channel, or update the flags and the menu items that mirror them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using NLog;
using ValvoTec.Core;
using ValvoTec.Core.Enums;
using ValvoTec.Core.Exceptions;
using ValvoTec.Core.Events;
using ValvoTec.Core.Service;
using ValvoTec.Core.ViewModel.Visualization;
using ValvoTec.Core.Wrappers;
using ValvoTec.Model;
using ValvoTec.Model.Devices;
using ValvoTec.Model.Layouts;
using ValvoTec.ViewModel.Commands;

namespace ValvoTec.ViewModel.Visualization
{
    /// <summary>
    /// The camera display's state, commands and stream handling that its other two files use.
    /// </summary>
    public partial class CameraDisplayViewModel
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        private readonly IViewManager _viewManager;
        private readonly ISystemSettingsService _settingsService;
        private readonly IDeviceSettingsService _deviceSettingsService;
        private readonly ILayoutService _layoutService;
        /// <summary>
        /// Read only for the default instant-playback interval; when it is null, ResetProperties
        /// falls back to Sec30.
        /// </summary>
        private readonly SystemSettings _currentSettings;
        private readonly object _lockObject;
        private readonly object _lockInstantPlaybackObject;
        private readonly object _pauseInstantPlaybackLockObject;
        private readonly HashSet<PtzCommand> _pauseInstantPlaybackQueue;
        /// <summary>
        /// One parameter object is reused for every fisheye start. Its Type and Visualization are
        /// overwritten just before StartVisualization and ChangeFisheye, and its screen size feeds
        /// the line-drawing command.
        /// </summary>
        private readonly FisheyeParameters _fisheyeParameters;
        private readonly List<ITimelineDataItem> _streamsList;
        /// <summary>
        /// Extra handlers attached to the parent's PropertyChanged; OnClosed detaches each of them
        /// along with ParentOnPropertyChanged.
        /// </summary>
        private readonly List<PropertyChangedEventHandler> _parentPropertyChangedEventHandler;
        private int _speedInstantPlayback;
        private IntPtr _lastPlaybackKeyframe;
        private bool _panEnabled;
        private bool _dewarpingEnabled;
        private bool isPhotoing;
        private bool isMainStreamAvailable;
        private bool isAuxStreamAvailable;
        /// <summary>
        /// The stream the user picked; null lets the device service choose, and only then does
        /// OnChannelStreamChanged restart the stream. ResetProperties clears it, so ShowChannel
        /// stores its choice after the reset.
        /// </summary>
        private StreamType? _chosenStreamType;
        private AspectRatio _aspectRatio;
        private bool _isRecording, _isAudioActive, _isAudioBidirectionalActive, _isVisibleTimelinePlayback;
        private bool _isInstantPlaybackOn, _isPlaybackPlaying;
        // A playback of the device's recordings is open in the display, playing or paused.
        private bool _isPlaybackOpen;
        // A talk is starting on some display (clicks come on the window thread).
        private static bool _talkStarting;
        private FisheyeType _fisheyeMountType;
        private FisheyeVisualization _fisheyeVisualizationId;
        /// <summary>
        /// Null whenever no live stream runs on the window; StartVisualization returns early while
        /// it is set, and StopVisualization returns early while it is null.
        /// </summary>
        private StreamType? _displayedStreamType;
        private DateTime _currentTime;

        /// <summary>
        /// The messages go through the view manager.
        /// </summary>
        private IViewManager messageSelector => _viewManager;

        /// <summary>
        /// The stream, photo and record-file calls of this display, on its channel and window.
        /// </summary>
        private CameraDisplayViewModel CameraManager => this;

        /// <summary>
        /// The panel that keeps the triple snapshot.
        /// </summary>
        private CameraDisplayViewModel CameraSaveUCViewModel => this;

        /// <summary>
        /// Answer to the confirmation of closing a display that records: stop and close.
        /// </summary>
        private Action<bool> closeWhileRecordingHandler => async confirmed =>
        {
            // A declined confirmation leaves the display as it is; on confirmation the parent
            // drops the display before the channel is closed fully, which also stops the
            // recording.
            if (!confirmed)
                return;
            Parent?.CloseChannel(this);
            await CloseChannel(false);
        };

        #region Properties
        public ICameraDisplayParent Parent { get; set; }
        public AspectRatio AspectRatio { get => _aspectRatio; set => Set(ref _aspectRatio, value); }
        public bool IsRecording { get => _isRecording; set => Set(ref _isRecording, value); }
        /// <summary>
        /// Mirror of IsRecording with no change notification of its own.
        /// </summary>
        public bool IsRecorderOn => IsRecording;
        public bool IsAudioActive { get => _isAudioActive; set => Set(ref _isAudioActive, value); }
        public bool IsAudioBidirectionalActive { get => _isAudioBidirectionalActive; set => Set(ref _isAudioBidirectionalActive, value); }
        /// <summary>
        /// Alias of IsAudioBidirectionalActive; its setter goes through that property, so change
        /// notifications are raised under that property's name.
        /// </summary>
        public bool IsAudioBidirectionalOn { get => IsAudioBidirectionalActive; set => IsAudioBidirectionalActive = value; }
        public AudioBidirectionalAction AudioBidirectionalType { get; set; }
        public bool IsVisibleTimelinePLayback { get => _isVisibleTimelinePlayback; set => Set(ref _isVisibleTimelinePlayback, value); }
        public bool IsInstantPlaybackOn { get => _isInstantPlaybackOn; set => Set(ref _isInstantPlaybackOn, value); }
        public bool IsPlaybackPlaying { get => _isPlaybackPlaying; set => Set(ref _isPlaybackPlaying, value); }
        public PlaybackInterval InstantPlaybackInterval { get; private set; }
        public bool IsOnlyPictureOn { get; set; }
        public bool IsPictureFileFilterOn { get; set; }
        public bool IsNormalRecordFileFilterOn { get; set; }
        public bool IsMotionRecordFileFilterOn { get; set; }
        public bool IsAlarmRecordFileFilterOn { get; set; }
        public FisheyeType FisheyeMountType { get => _fisheyeMountType; set => Set(ref _fisheyeMountType, value); }
        public FisheyeVisualization FisheyeVisualizationId { get => _fisheyeVisualizationId; set => Set(ref _fisheyeVisualizationId, value); }
        public List<MenuItemWrapper> MenuItemsList { get; set; }
        public List<MenuItemWrapper> ContextMenuCommands { get; set; }
        public StreamType? DisplayedStreamType { get => _displayedStreamType; private set => Set(ref _displayedStreamType, value); }
        public DateTime CurrentTime { get => _currentTime; set => Set(ref _currentTime, value); }
        public DateTime TimelineStartDate { get; private set; }
        public DateTime TimelineEndDate { get; private set; }
        public ObservableCollection<ITimelineDataItem> TimeLineDataItems { get; set; }
        public List<RecordFile> RecordFiles { get; set; }
        public ITimelineDataItem CurrentTimelineItem { get; set; }
        /// <summary>
        /// Plain field access: setting it raises no change notification.
        /// </summary>
        public bool IsMainStreamAvailable { get => isMainStreamAvailable; set => isMainStreamAvailable = value; }
        public bool IsPtzSupported { get; set; }
        public bool IsAlarmDisplay { get; set; }
        /// <summary>
        /// Index of the parent's grid cell whose content is this display; -1 when there is no
        /// parent or no such cell. ParentOnPropertyChanged raises its change, since nothing else
        /// does.
        /// </summary>
        public int GridPosition => Parent?.CameraGridItems.FirstOrDefault(i => i.Content == this)?.Index ?? -1;
        #endregion

        #region Commands
        /// <summary>
        /// Every command property builds a new DelegateCommand on each read, so the commands carry
        /// no state between uses.
        /// </summary>
        public ICommand CloseChannelCommand => new DelegateCommand(async o => await TurnOffRecorderAction(o));
        public ICommand CloseAllChannelsCommand => new DelegateCommand(o => Parent?.CloseAllChannels());
        public ICommand ToggleAudioCommand => new DelegateCommand(o => ToggleAudio());
        public ICommand ToggleAudioBidirectionalCommand => new DelegateCommand(async o => await ToggleAudioBidirectional());
        public ICommand ToggleRecorderCommand => new DelegateCommand(o => ToggleRecorder());
        public ICommand ScreenshotCommand => new DelegateCommand(o => Screenshot());
        public ICommand TripleScreenshotCommand => new DelegateCommand(async o => await NextTriplePhotoAction(o));
        /// <summary>
        /// A PlaybackInterval parameter picks a new length; any other parameter reuses the current
        /// one. The playback always ends at the click time.
        /// </summary>
        public ICommand ChangeInstantPlaybackCommand => new DelegateCommand(async o => await StartInstantPlayback(DateTime.Now, o as PlaybackInterval? ?? InstantPlaybackInterval));
        /// <summary>
        /// Starts when off and stops when on; stopping returns to the live stream.
        /// </summary>
        public ICommand ToggleInstantPlaybackCommand => new DelegateCommand(async o => await (IsInstantPlaybackOn ? StopInstantPlayback() : StartInstantPlayback(DateTime.Now, InstantPlaybackInterval)));
        public ICommand ToggleInstantPlaybackPauseCommand => new DelegateCommand(o =>
        {
            // The playing flag is passed as it was before the click, then flipped once the call
            // returns.
            _deviceService.PauseOrResumePlayback(Handle, IsPlaybackPlaying, Channel);
            IsPlaybackPlaying = !IsPlaybackPlaying;
        });
        /// <summary>
        /// Only a DateTime parameter seeks; PlayTimelineFrom returns unless instant playback is on.
        /// </summary>
        public ICommand SeekBarCommand => new DelegateCommand(o => { if (o is DateTime time) PlayTimelineFrom(time, isOnlySeekAction: true); });
        /// <summary>
        /// The parameter is a signed number of seconds from CurrentTime: at 10:00:00, a value of
        /// -10 seeks to 09:59:50; a null parameter converts to 0 and replays from the current time.
        /// </summary>
        public ICommand FastGoToCommand => new DelegateCommand(o => PlayTimelineFrom(CurrentTime.AddSeconds(Convert.ToDouble(o)), isOnlySeekAction: true));
        /// <summary>
        /// Opens a separate playback tab holding only this channel; nothing happens without a
        /// channel.
        /// </summary>
        public ICommand StartPlaybackOnChannelCommand => new DelegateCommand(o => { if (Channel != null) _viewManager.AddPlaybackTab(Parent, new List<Channel> { Channel }); });
        public ICommand ChangeFisheyeCommand => new DelegateCommand(o => { if (o is FisheyeType type) ChangeFisheye(type, FisheyeVisualizationId); });
        public ICommand ChangeFisheyeVisualizationCommand => new DelegateCommand(o => { if (o is FisheyeVisualization visualization) ChangeFisheye(FisheyeMountType, visualization); });
        public ICommand ChangeAspectRatioCommand => new DelegateCommand(o =>
        {
            // Parameters that are not ratios are ignored; after a change, the context menu's ratio
            // checks are recomputed.
            if (!(o is AspectRatio ratio))
                return;
            AspectRatio = ratio;
            SetAspectRatioIsAlternate(ContextMenuCommands);
        });
        /// <summary>
        /// The parameter is expected to be an array whose first element is the stream type.
        /// Anything else yields null, which, like the reset command, hands the choice back to the
        /// device service.
        /// </summary>
        public ICommand ChangeStreamTypeCommand => new DelegateCommand(async o => await ChangeStreamType((o as object[])?[0] as StreamType?));
        public ICommand ResetStreamTypeCommand => new DelegateCommand(async o => await ChangeStreamType(null));
        public ICommand OpenVisualizationSettingsCommand => new DelegateCommand(o => { if (Channel != null) _viewManager.ShowVisualAjustmentModal(Channel, Handle); });
        public ICommand OpenDeviceSettingsCommand => new DelegateCommand(o => _viewManager.AddDeviceSettingsTab(Parent, Channel?.Device, Channel));
        public ICommand FullscreenCommand => new DelegateCommand(o => Fullscreen());
        public ICommand ExitFullscreenCommand => new DelegateCommand(o => Parent?.ExitFullscreen());
        public ICommand FavoritesListUpdateCommand => new DelegateCommand(o => (Parent as IVisualizationWindowViewModel)?.UpdateFavoriteAlarmChannels());
        public ICommand MouseSimulatorCommand => new DelegateCommand(o => (Parent as IVisualizationWindowViewModel)?.PtzControlViewModel?.MouseSimulatorCommand.Execute(o));
        /// <summary>
        /// Draws on the window using the screen size held in the fisheye parameters; a missing
        /// LineProperties parameter is replaced by a default one.
        /// </summary>
        public ICommand StartDrawLineCommand => new DelegateCommand(o => _deviceService.StartDrawLine(Channel, Handle, o as LineProperties ?? new LineProperties(), _fisheyeParameters.ScreenWidth, _fisheyeParameters.ScreenHeight));
        public ICommand StopDrawLineCommand => new DelegateCommand(o => _deviceService.StopDrawLine(Channel, Handle));
        #endregion

        /// <summary>
        /// Back to the state of a display that shows nothing yet.
        /// </summary>
        private void ResetProperties()
        {
            // Called after Channel is assigned or cleared, since the fisheye defaults and
            // IsPtzSupported read the current channel. PTZ support is set for any assigned
            // channel, all four record-file filters start on, and the timeline and record-file
            // lists get new empty instances.
            DisplayStatus = DisplayStatus.Standby;
            DisplayedStreamType = null;
            _chosenStreamType = null;
            IsRecording = IsAudioActive = IsAudioBidirectionalActive = false;
            IsInstantPlaybackOn = IsPlaybackPlaying = IsVisibleTimelinePLayback = false;
            IsNormalRecordFileFilterOn = IsMotionRecordFileFilterOn = IsAlarmRecordFileFilterOn = IsPictureFileFilterOn = true;
            InstantPlaybackInterval = _currentSettings?.SelectedInstantPlaybackInterval ?? PlaybackInterval.Sec30;
            AspectRatio = AspectRatio.Default;
            FisheyeMountType = Channel?.FisheyeType ?? FisheyeType.None;
            FisheyeVisualizationId = Channel?.FisheyeVisualization ?? FisheyeVisualization.Circle;
            IsPtzSupported = Channel != null;
            TimeLineDataItems = new ObservableCollection<ITimelineDataItem>();
            RecordFiles = new List<RecordFile>();
            CurrentTime = DateTime.Now;
        }

        /// <summary>
        /// Shows the channel in this display, in place of what it showed.
        /// </summary>
        public async Task ShowChannel(Channel channel, StreamType? streamType = null)
        {
            // Order matters: CloseChannel(true) stops the old channel's activities while it is
            // still assigned, then ResetProperties reads the new channel's fisheye settings and
            // clears the stream choice. For that reason, the requested stream type is stored only
            // after the reset.
            await CloseChannel(true);
            Channel = channel;
            ResetProperties();
            _chosenStreamType = streamType;
            await StartVisualization();
        }

        public override void Activate()
        {
            base.Activate();
            // Not awaited; StartVisualization returns unless the display is active and has both a
            // channel and a window, so activating an empty display does nothing.
            _ = StartVisualization();
        }

        public override void Deactivate()
        {
            base.Deactivate();
            // Stops only the live stream; the channel and the other flags stay, so a later
            // Activate can restart the stream on the same channel.
            _ = StopVisualization();
        }

        public override void OnClosed()
        {
            // The close is not awaited, so the handlers below are detached while the stop may
            // still be running.
            _ = CloseChannel(false);
            _deviceService.DevicesChanged -= DeviceManagerOnDevicesChanged;
            _deviceService.DeviceMessage -= OnDeviceMessage;
            _deviceService.ChannelStreamChanged -= OnChannelStreamChanged;
            if (Parent != null)
            {
                Parent.PropertyChanged -= ParentOnPropertyChanged;
                _parentPropertyChangedEventHandler.ForEach(handler => Parent.PropertyChanged -= handler);
            }
            base.OnClosed();
        }

        /// <summary>
        /// Starts the channel's live stream on the view's window; a device the adapter cannot
        /// reach leaves the display offline until the device connects.
        /// </summary>
        private async Task StartVisualization()
        {
            // Channel is copied once, so the log line names the channel this start was for even if
            // Channel changes during the await.
            var channel = Channel;
            // Any of these ends the call: inactive, no channel, no window handle, a stream already
            // shown, instant playback on, or a start already loading. The Loading status set next
            // is what stops a second click during the await.
            if (!IsActive || channel == null || Handle == IntPtr.Zero || DisplayedStreamType != null || IsInstantPlaybackOn
                || DisplayStatus == DisplayStatus.Loading)
                return;
            DisplayStatus = DisplayStatus.Loading;
            try
            {
                _fisheyeParameters.Type = FisheyeMountType;
                _fisheyeParameters.Visualization = FisheyeVisualizationId;
                // The fisheye parameters are sent only when a mount type is set. The service
                // returns the stream it opened, or null when it opened none.
                DisplayedStreamType = await _deviceService.StartVisualization(channel, Handle,
                    FisheyeMountType == FisheyeType.None ? null : _fisheyeParameters, null, _chosenStreamType);
                // A null result shows VideoMissing and leaves StreamType unchanged; a Main result
                // shows Standby and sets StreamType to Main.
                DisplayStatus = DisplayedStreamType == null ? DisplayStatus.VideoMissing : DisplayStatus.Standby;
                StreamType = DisplayedStreamType ?? StreamType;
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Failed to start the live stream of {0}", channel.Name);
                // A camera-limit failure gets its own status; every other failure marks the
                // display offline, which a later device-online event can undo through
                // DeviceManagerOnDevicesChanged.
                DisplayStatus = ex is CameraLimitExceededException ? DisplayStatus.LimitExceeded : DisplayStatus.Offline;
            }
        }

        private async Task StopVisualization()
        {
            if (Channel == null || DisplayedStreamType == null)
                return;
            // Cleared before the await, so a second stop during the call returns at the guard.
            DisplayedStreamType = null;
            await _deviceService.StopVisualization(Channel, Handle);
        }

        /// <summary>
        /// Stops what the display runs on its channel; keepChannel leaves the channel assigned.
        /// </summary>
        private async Task CloseChannel(bool keepChannel)
        {
            if (Channel == null)
                return;
            // Each activity is stopped only when its flag says it runs, and all before the live
            // stream; instant playback is stopped without returning to live.
            if (IsRecording)
                ToggleRecorder();
            if (IsAudioActive)
                ToggleAudio();
            if (IsAudioBidirectionalActive)
                StopAudioBidirectional();
            if (IsInstantPlaybackOn)
                await StopInstantPlayback(false);
            await StopVisualization();
            // With keepChannel, the properties are not reset here; ShowChannel resets them after
            // assigning the new channel.
            if (!keepChannel)
            {
                Channel = null;
                ResetProperties();
            }
        }

        private async Task ChangeStreamType(StreamType? streamType)
        {
            // The stop comes first because StartVisualization's guard requires that no stream is
            // displayed; a null type hands the choice back to the device service.
            await StopVisualization();
            _chosenStreamType = streamType;
            await StartVisualization();
        }

        private void ChangeFisheye(FisheyeType type, FisheyeVisualization visualization)
        {
            // The new mount and view are stored even without a channel, so the next
            // StartVisualization uses them. None stops dewarping on the current stream; any other
            // type restarts it with the updated shared parameters.
            FisheyeMountType = type;
            FisheyeVisualizationId = visualization;
            if (Channel == null)
                return;
            if (type == FisheyeType.None)
            {
                _deviceService.StopFishEye(Channel, Handle);
                return;
            }
            _fisheyeParameters.Type = type;
            _fisheyeParameters.Visualization = visualization;
            _deviceService.StartFishEye(Channel, Handle, _fisheyeParameters);
        }

        /// <summary>
        /// A device's refusal (its message key, such as "AudioActivated" while a talk is open) is shown.
        /// </summary>
        private void ToggleAudio()
        {
            if (Channel == null)
                return;
            try
            {
                // The flag flips only when the device call returns; a DeviceException leaves it as
                // it was, and other exceptions are not caught here.
                if (IsAudioActive)
                    _deviceService.StopAudio(Channel);
                else
                    _deviceService.StartAudio(Handle, Channel);
                IsAudioActive = !IsAudioActive;
            }
            catch (DeviceException ex)
            {
                _viewManager.ShowWarningMessageModal("ErrorTitle", ex.Message);
            }
        }

        /// <summary>
        /// The talk starts off the window thread: a device not logged in logs in first, and its
        /// news come back to the window thread. The adapters hold one talk each, so a talk click
        /// while one starts does nothing; a device's refusal is shown.
        /// </summary>
        private async Task ToggleAudioBidirectional()
        {
            // _talkStarting is static, so a talk still starting on any display makes talk clicks
            // return on every display.
            if (Channel == null || _talkStarting)
                return;
            if (IsAudioBidirectionalActive)
            {
                StopAudioBidirectional();
                return;
            }
            _talkStarting = true;
            try
            {
                // The flag takes the service's result, so a false result or a DeviceException
                // leaves the talk marked off. The second argument is true for every
                // AudioBidirectionalType except ActiveDevice.
                IsAudioBidirectionalActive = await Task.Run(() => _deviceService.StartBidirectionalAudio(Channel, AudioBidirectionalType != AudioBidirectionalAction.ActiveDevice));
            }
            catch (DeviceException ex)
            {
                _viewManager.ShowWarningMessageModal("ErrorTitle", ex.Message);
            }
            finally
            {
                // Cleared in finally, so a failed start never blocks later talk clicks.
                _talkStarting = false;
            }
        }

        public void StopAudioBidirectional()
        {
            // The flag is cleared once the call returns; OnDeviceMessage may later set it from the
            // state the channel reports.
            _deviceService.StopBidirectionalAudio(Channel);
            IsAudioBidirectionalActive = false;
        }

        /// <summary>
        /// Records the shown stream to a file of the recording folder, or stops it.
        /// </summary>
        private void ToggleRecorder()
        {
            if (Channel == null)
                return;
            if (IsRecording)
            {
                // Stopping uses the StreamType current at stop time.
                _deviceService.StopManualRecording(Channel, StreamType);
                IsRecording = false;
            }
            else
            {
                // The flag takes the start call's result, so a refused start leaves the display
                // not recording.
                IsRecording = _deviceService.StartManualRecording(Handle, Channel, StreamType);
            }
        }

        /// <summary>
        /// Saves a snapshot of the shown stream as a photo and shows it.
        /// </summary>
        private void Screenshot()
        {
            Photo photo = null;
            try
            {
                // The main-stream flag is true only when StreamType is Main; without a channel, no
                // photo is made and the warning is shown.
                photo = Channel == null ? null : _deviceService.CreatePhoto(Handle, Channel, StreamType == StreamType.Main);
            }
            catch (Exception ex)
            {
                // Any failure is logged and ends in the same warning as a missing photo.
                logger.Error(ex, "Failed to take a snapshot of {0}", Channel.Name);
            }
            if (photo != null)
                _viewManager.ShowPhotoModal(photo);
            else
                _viewManager.ShowWarningMessageModal("ErrorTitle", "SnapshotError");
        }

        private void Fullscreen()
        {
            // Toggles the parent window between its two states; without a parent, nothing changes.
            if (Parent == null)
                return;
            if (Parent.IsFullscreen)
                Parent.ExitFullscreen();
            else
                Parent.Fullscreen();
        }

        public void StartLiveEventsInstantPlayback(DateTime triggerDate)
        {
            // Marks the display as an alarm display, a mark StopInstantPlayback clears. It then
            // starts a playback ending at the trigger time with the current interval, without
            // awaiting it.
            IsAlarmDisplay = true;
            _ = StartInstantPlayback(triggerDate, InstantPlaybackInterval);
        }

        /// <summary>
        /// Plays the device's recordings of the interval before the given time in place of the
        /// live stream.
        /// </summary>
        private async Task StartInstantPlayback(DateTime end, PlaybackInterval interval)
        {
            if (Channel == null)
                return;
            InstantPlaybackInterval = interval;
            TimelineEndDate = end;
            // The interval's numeric value is taken as seconds before end: a value of 30 with end
            // at 12:00:30 gives a timeline from 12:00:00 to 12:00:30.
            TimelineStartDate = end.AddSeconds(-(int)interval);
            // The stream type is read before the live stream stops, and the record files are
            // looked up for that type.
            var streamType = StreamType;
            await StopVisualization();
            // Set after the stop. While it is on, StartVisualization returns at its guard, so
            // neither Activate nor a device coming online can put the live stream back over the
            // playback.
            IsInstantPlaybackOn = true;
            await GetRecordFileOnDate(streamType);
        }

        /// <summary>
        /// Ends the instant playback and, unless closing, goes back to the live stream.
        /// </summary>
        private async Task StopInstantPlayback(bool backToLive = true)
        {
            // Only a playback that PlayTimelineFrom actually opened is stopped on the device.
            if (_isPlaybackOpen)
                await _deviceService.StopExternalPlayback(Channel, Handle);
            // All playback flags are cleared together, including the alarm mark;
            // IsInstantPlaybackOn must be false before StartVisualization runs, or its guard would
            // return.
            IsPlaybackPlaying = IsInstantPlaybackOn = IsAlarmDisplay = _isPlaybackOpen = false;
            DrawTimelineComponent(false);
            // CloseChannel passes false, since it stops the live stream right after.
            if (backToLive)
                await StartVisualization();
        }

        private void DrawTimelineComponent(bool visible)
        {
            IsVisibleTimelinePLayback = visible;
        }

        /// <summary>
        /// Plays the timeline's recordings from the given time.
        /// </summary>
        private async void PlayTimelineFrom(DateTime time, bool isChangeDate = false, bool isOnlySeekAction = false)
        {
            // async void: callers do not await it, and a playback failure is caught below rather
            // than thrown.
            if (Channel == null || !IsInstantPlaybackOn)
                return;
            // A playback already open is stopped before the new one starts, so each seek replaces
            // it.
            if (_isPlaybackOpen)
                await _deviceService.StopExternalPlayback(Channel, Handle);
            CurrentTime = time;
            DrawTimelineComponent(true);
            try
            {
                // Plays from time up to TimelineEndDate over the record files already loaded; the
                // callback moves CurrentTime as the playback runs.
                await _deviceService.StartExternalPlayback(Handle, Channel, time, TimelineEndDate, RecordFiles,
                    FisheyeMountType == FisheyeType.None ? null : _fisheyeParameters, false, StreamType, t => CurrentTime = t);
                IsPlaybackPlaying = _isPlaybackOpen = true;
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Failed to play back {0}", Channel.Name);
                // A failed start leaves no playback marked open, so the next seek or stop skips
                // StopExternalPlayback.
                IsPlaybackPlaying = _isPlaybackOpen = false;
            }
        }

        /// <summary>
        /// These pass their arguments straight to the device service.
        /// </summary>
        private int CountStreamsOpen(Channel channel, StreamType streamType) => _deviceService.CountStreamsOpen(channel, streamType);

        private Task<List<RecordFile>> GetRecordFileList(Channel channel, DateTime startDate, DateTime endDate, List<RecordFileType> recordFileTypes,
            CancellationToken cancellationToken, TimelineType model, StreamType streamType)
            => _deviceService.GetRecordFileList(channel, startDate, endDate, recordFileTypes, cancellationToken, model, streamType);

        private Task<bool> DateSpanHasRecords(Channel channel, DateTime startDate, DateTime endDate, CancellationToken cancellationToken, StreamType model)
            => _deviceService.DateSpanHasRecords(channel, startDate, endDate, cancellationToken, model);

        /// <summary>
        /// Three snapshots of the display's window; null when the display shows nothing.
        /// </summary>
        private Task<List<Photo>> CreateTriplePhotos(DateTime time, Channel channel, bool isMainStream)
            => DisplayedStreamType == null ? null : _deviceService.CreateTriplePhotos(Handle, channel, isMainStream);

        /// <summary>
        /// Keeps the triple snapshot and shows its first photo.
        /// </summary>
        private void TriplePhoto(List<Photo> photos)
        {
            // A null or empty list fails the count test, so no save is tried. The first photo is
            // shown only when saving succeeds; otherwise the warning appears.
            if (photos?.Count > 0 && _deviceService.SaveTriplePhotos(photos, Channel))
                _viewManager.ShowPhotoModal(photos[0]);
            else
                _viewManager.ShowWarningMessageModal("ValvoTec.View:Messge_TriplePhotoError", "ValvoTec.View:Caption_TriplePhotoError");
        }

        /// <summary>
        /// Adds a visualization of the layout service to the "SetupVisualization" submenu; it opens
        /// in the parent.
        /// </summary>
        public void CreateMenuItems(LayoutComposition visualization)
        {
            // MenuItemsList must already exist. Each item's command captures its own layout and
            // runs the parent's visualization command with it; a parent that is not a
            // visualization window makes the click do nothing.
            MenuItemsList.Add(new MenuItemWrapper
            {
                DefaultHeader = visualization.Name,
                Command = new DelegateCommand(o => (Parent as IVisualizationWindowViewModel)?.VisualizationCommand.Execute(visualization))
            });
        }

        /// <summary>
        /// Marks the aspect-ratio items: only the current ratio's shows its check.
        /// </summary>
        private void SetAspectRatioIsAlternate(List<MenuItemWrapper> items)
        {
            // Walks the menu tree depth-first and skips null entries; only items bound to
            // AspectRatio are touched, each checked when its value equals the current ratio.
            foreach (var item in items.Where(i => i != null))
            {
                if (item.IsAlternatePropertyName == nameof(AspectRatio))
                    item.IsAlternate = Equals(item.IsAlternateValue, AspectRatio);
                if (item.SubItems != null)
                    SetAspectRatioIsAlternate(item.SubItems);
            }
        }

        /// <summary>
        /// Hands this display's property changes to the menu items that watch them.
        /// </summary>
        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Recursive over the menu tree. An item is told of a change only when its watched
            // property name matches and the sender has a public property of that name, which is
            // checked by reflection.
            void Update(IEnumerable<MenuItemWrapper> items)
            {
                foreach (var item in items.Where(i => i != null))
                {
                    if (item.IsAlternatePropertyName == e.PropertyName && sender.GetType().GetProperty(e.PropertyName) != null)
                        item.OnIsAlternatePropertyChanged(sender, e);
                    if (item.IsVisiblePropertyName == e.PropertyName && sender.GetType().GetProperty(e.PropertyName) != null)
                        item.OnIsVisiblePropertyChanged(sender, e);
                    if (item.SubItems != null)
                        Update(item.SubItems);
                }
            }
            // Without a context menu, nothing is updated.
            if (ContextMenuCommands != null)
                Update(ContextMenuCommands);
        }

        /// <summary>
        /// The grid position follows the parent's grid.
        /// </summary>
        private void ParentOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // GridPosition is computed from the parent's grid, so its change is raised here
            // whenever CameraGridItems changes.
            if (e.PropertyName == nameof(ICameraDisplayParent.CameraGridItems))
                OnPropertyChanged(nameof(GridPosition));
        }

        /// <summary>
        /// The channel's device changed: a deleted device closes the display, a connected one gets
        /// its stream back.
        /// </summary>
        private async void DeviceManagerOnDevicesChanged(object sender, DevicesChangedEventArgs e)
        {
            var channel = Channel;
            // Events for other devices are ignored; they are matched by comparing the event's
            // device id with the channel's DeviceId.
            if (channel == null || e.Device == null || e.Device.Id != channel.DeviceId)
                return;
            if (e.DataOperationType == DataOperationType.Delete)
            {
                // A deleted device closes the channel fully and resets the display.
                await CloseChannel(false);
                return;
            }
            // Other operations refresh the channel's device object. Only an online device with no
            // stream shown gets a restart, and StartVisualization's own guards still apply.
            channel.Device = e.Device;
            if (e.Device.IsOnline && DisplayedStreamType == null)
                await StartVisualization();
        }

        private void OnDeviceMessage(object sender, DeviceMessageEventArgs e)
        {
            // Takes the talk state the channel reports, matched by channel id, so a talk ended
            // elsewhere updates this display's flag.
            if (e.DeviceMessageType == DeviceMessageType.BidirectionalAudioChanged && e.Channel?.Id == Channel?.Id)
                IsAudioBidirectionalActive = e.Channel.IsAudioBidirectionalOn;
            // A recording of its channel stopped elsewhere (local media's "Parar") is no longer shown.
            if (e.DeviceMessageType == DeviceMessageType.ManualRecordingStopped && e.Channel?.Id == Channel?.Id)
                IsRecording = false;
        }

        /// <summary>
        /// The device service tells the open views which stream to show when the user chose none.
        /// </summary>
        private async void OnChannelStreamChanged(object sender, ChannelStreamChangedEventArgs e)
        {
            // Acts only when the user chose no stream and the suggested type differs from the one
            // shown. Restarting with no choice lets the device service open the stream it now
            // prefers.
            if (Channel == null || _chosenStreamType != null || DisplayedStreamType == e.StreamType)
                return;
            await StopVisualization();
            await StartVisualization();
        }
    }
}
