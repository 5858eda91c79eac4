/*
 * Drives playback of one channel's recordings. A search asks the device service for the record
 * files of the query span, and FilterRecordings keeps those of the chosen types as RecordFiles and
 * TimeLineDataItems. Playback starts, pauses, seeks and stops through the device service by the
 * view's Handle; a file with a local Video plays from this computer, the others from the device.
 * Time reports arrive through OnDeviceTime, and _timeLock keeps them from setting CurrentTime
 * after a pause or a stop. The static Playing table lets one instance take a channel from another
 * before starting, and speed is sent to the device as doubling steps from the speed it was last
 * given.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using NLog;
using ValvoTec.Core.Enums;
using ValvoTec.Core.Events;
using ValvoTec.Core.Service;
using ValvoTec.Core.ViewModel;
using ValvoTec.Model;
using ValvoTec.Model.Devices;
using ValvoTec.ViewModel.Commands;
using ValvoTec.ViewModel.Visualization;

namespace ValvoTec.ViewModel.Playback
{
    /// <summary>
    /// One channel of the playback tab: its recordings in the query span, the timeline items of the
    /// chosen types, and the device playback of them (play, pause, speed, seek, step, direction).
    /// The current time follows the device's time reports while it plays.
    /// </summary>
    public class CameraPlaybackViewModel : CameraBaseViewModel, ICameraPlaybackViewModel
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        /// <summary>The camera playing each channel (by id): the device plays a channel once, so a new playback takes it from the one before.</summary>
        private static readonly Dictionary<long, CameraPlaybackViewModel> Playing = new Dictionary<long, CameraPlaybackViewModel>();
        /// <summary>
        /// Guards IsPlaying, IsStopped and CurrentTime together, so a device time report can't
        /// overwrite the time after Pause or StopDevicePlayback has cleared IsPlaying.
        /// </summary>
        private readonly object _timeLock = new object();
        private Channel _channel;
        private DisplayStatus _displayStatus = DisplayStatus.Standby;
        private DateTime _queryStartDate;
        private DateTime _queryEndDate;
        private DateTime _currentTime;
        private bool _isPlaying;
        /// <summary>
        /// Starts stopped; most methods check this flag before talking to the device.
        /// </summary>
        private bool _isStopped = true;
        private bool _isPlayingBackwards;
        private bool _isDownloading;
        private float _speed = 1;
        /// <summary>
        /// _speed is the speed the user chose and _deviceSpeed the speed the device was last told;
        /// UpdatePlaybackSpeed sends only the difference between them.
        /// </summary>
        private float _deviceSpeed = 1;
        /// <summary>
        /// Set while a local file plays; Pause, Resume and the stop use it to choose between the
        /// local calls and the device calls.
        /// </summary>
        private Video _localVideo;
        private int _volume = 50;
        private int _downloadedSize;
        private long _totalSize;
        private ITimelineDataItem _currentTimelineItem;

        /// <summary>Every type of recording.</summary>
        public static List<RecordFileType> AllTypes => Enum.GetValues(typeof(RecordFileType)).Cast<RecordFileType>().ToList();

        public CameraPlaybackViewModel(IDeviceService deviceService) : base(deviceService)
        {
            // Unsubscribed in OnClosed.
            _deviceService.DownloadingVideoChanged += OnDownloadingVideoChanged;
            TimeLineDataItems = new ObservableCollection<ITimelineDataItem>();
            FoundTimelineDataItemsList = new List<ITimelineDataItem>();
            RecordFiles = new List<RecordFile>();
            FoundRecordingsList = new List<RecordFile>();
            // Every type is chosen until a filter narrows them.
            RecordFileTypes = AllTypes;
            TimelineType = TimelineType.DevicePlayBack;
            StreamType = StreamType.Sub;
        }

        #region Properties
        public Channel Channel
        {
            get => _channel;
            set { _channel = value; OnPropertyChanged(); }
        }

        public StreamType StreamType { get; set; }

        public DisplayStatus DisplayStatus
        {
            get => _displayStatus;
            set { _displayStatus = value; OnPropertyChanged(); }
        }

        public DateTime QueryStartDate
        {
            get => _queryStartDate;
            // Also raises TimelineStartDate, since that property only mirrors this one.
            set { _queryStartDate = value; OnPropertyChanged(); OnPropertyChanged(nameof(TimelineStartDate)); }
        }

        public DateTime QueryEndDate
        {
            get => _queryEndDate;
            set { _queryEndDate = value; OnPropertyChanged(); OnPropertyChanged(nameof(TimelineEndDate)); }
        }

        public DateTime TimelineStartDate => QueryStartDate;

        public DateTime TimelineEndDate => QueryEndDate;

        public DateTime CurrentTime
        {
            get => _currentTime;
            set
            {
                _currentTime = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(CurrentTimePC));
                // Picks the first timeline item in start order that covers the time, or null in a
                // gap. Both ends are inclusive, so at a boundary shared by two items the earlier
                // one wins.
                CurrentTimelineItem = TimeLineDataItems.FirstOrDefault(i => i.StartTime <= value && i.EndTime >= value);
            }
        }

        public string CurrentTimePC
        {
            // Uses the general date/time format "G" of the current culture; the setter parses with
            // that culture and ignores text that doesn't parse.
            get => CurrentTime.ToString("G");
            set { if (DateTime.TryParse(value, out var time)) CurrentTime = time; }
        }

        public bool IsPlaying
        {
            get => _isPlaying;
            set { _isPlaying = value; OnPropertyChanged(); }
        }

        public bool IsStopped
        {
            get => _isStopped;
            set { _isStopped = value; OnPropertyChanged(); }
        }

        public bool IsSkipping { get; set; }
        public string DeviceName { get; set; }
        public string ChannelName { get; set; }
        public IPlaybackViewModel Parent { get; set; }
        public bool IsMouseSimulatorActivated { get; set; }
        public bool Is3dPositionActivated { get; set; }

        public int Volume
        {
            get => _volume;
            // Goes through SetVolume, which clamps the value to 0..100 and applies it.
            set { SetVolume(value); }
        }

        public float Speed
        {
            get => _speed;
            set
            {
                // Zero and negative speeds are ignored, which also keeps the logarithm in
                // RelativeSpeed defined.
                if (value <= 0) return;
                _speed = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(RelativeSpeed));
                UpdatePlaybackSpeed();
            }
        }

        /// <summary>The speed as steps from normal: 2 is 4x, -1 is half speed.</summary>
        public float RelativeSpeed
        {
            // Example: a Speed of 0.5 gives -1 and a Speed of 8 gives 3; setting 1.5 gives a Speed
            // of about 2.83.
            get => (float)Math.Log(Speed, 2);
            set => Speed = (float)Math.Pow(2, value);
        }

        public int DownloadedSize
        {
            get => _downloadedSize;
            set { _downloadedSize = value; OnPropertyChanged(); }
        }

        public long TotalSize
        {
            get => _totalSize;
            set { _totalSize = value; OnPropertyChanged(); }
        }

        public Video DownloadingVideo { get; set; }

        public ITimelineDataItem CurrentTimelineItem
        {
            get => _currentTimelineItem;
            set { _currentTimelineItem = value; OnPropertyChanged(); }
        }

        public bool IsExternalPlayback => TimelineType != TimelineType.ExternalServerService;

        public bool IsDownloading
        {
            get => _isDownloading;
            set { _isDownloading = value; OnPropertyChanged(); }
        }

        public bool IsPlayingBackwards
        {
            get => _isPlayingBackwards;
            set { _isPlayingBackwards = value; OnPropertyChanged(); }
        }

        public ObservableCollection<ITimelineDataItem> TimeLineDataItems { get; set; }
        public List<ITimelineDataItem> FoundTimelineDataItemsList { get; set; }
        public TimeLineViewLevel TimeLineViewLevel { get; set; }
        public List<RecordFileType> RecordFileTypes { get; set; }
        public List<RecordFile> RecordFiles { get; set; }
        public List<RecordFile> FoundRecordingsList { get; set; }
        public TimelineType TimelineType { get; set; }
        public TaskCompletionSource<bool> PromiseTask { get; set; }

        public ICommand SeekBarCommand => new DelegateCommand(async o => { if (o is DateTime time) await Seek(time); });
        public ICommand ExitFullscreenCommand => new DelegateCommand(o => Parent?.ExitFullscreen());
        public ICommand StopPlaybackDownloadCommand => new DelegateCommand(async o => { if (DownloadingVideo != null) await _deviceService.StopPlaybackDownload(DownloadingVideo); });

        public event EventHandler VideoDownloadFinished;
        #endregion

        #region Search
        /// <summary>
        /// Takes the channel and the recordings found for it, and keeps on the timeline those of the
        /// chosen types.
        /// </summary>
        public Task FilterRecordings(Channel channel, List<RecordFile> recordFiles, List<ITimelineDataItem> timelineDataItems, List<RecordFileType> recordFileTypes)
        {
            // The channel and its names change only when a different channel is passed; null keeps
            // the current one.
            if (channel != null && channel != Channel)
            {
                Channel = channel;
                ChannelName = channel.Name;
                DeviceName = channel.Device?.Name;
            }
            FoundRecordingsList = recordFiles ?? new List<RecordFile>();
            // When no timeline items are given, one is built for each found recording.
            FoundTimelineDataItemsList = timelineDataItems ?? FoundRecordingsList.Select(ToTimelineItem).ToList();
            RecordFileTypes = recordFileTypes ?? AllTypes;
            // RecordFiles keeps only the chosen types, sorted by start, and playback reads from
            // it; FoundRecordingsList keeps everything found.
            RecordFiles = FoundRecordingsList.Where(f => RecordFileTypes.Contains(f.RecordFileType)).OrderBy(f => f.StartDate).ToList();
            // Cleared and refilled rather than replaced, so the bound ObservableCollection
            // instance stays the same.
            TimeLineDataItems.Clear();
            foreach (var item in FoundTimelineDataItemsList.Where(i => RecordFileTypes.Contains(i.RecordFileType)).OrderBy(i => i.StartTime))
                TimeLineDataItems.Add(item);
            OnPropertyChanged(nameof(RecordFiles));
            OnPropertyChanged(nameof(TimeLineDataItems));
            // A stopped channel jumps to the first kept recording, or to the query start when none
            // is left; a playing channel keeps its time.
            if (IsStopped)
                CurrentTime = RecordFiles.Count > 0 ? RecordFiles[0].StartDate : QueryStartDate;
            return Task.CompletedTask;
        }

        /// <summary>
        /// Asks the device (and this computer, by the timeline type) for the channel's recordings of
        /// the types given in the query span and filters them.
        /// </summary>
        public async Task Search(List<RecordFileType> recordFileTypes, CancellationToken token)
        {
            if (Channel == null) return;
            // Loading while the request runs, then Standby after success or Offline after a
            // failure.
            DisplayStatus = DisplayStatus.Loading;
            try
            {
                var found = await _deviceService.GetRecordFileList(Channel, QueryStartDate, QueryEndDate, recordFileTypes, token, TimelineType, StreamType);
                // A search that a newer one replaced leaves the newer one's results alone.
                if (token.IsCancellationRequested) return;
                await FilterRecordings(Channel, found, null, recordFileTypes);
                DisplayStatus = DisplayStatus.Standby;
            }
            catch (Exception ex) when (!token.IsCancellationRequested)
            {
                logger.Error(ex, "Failed to search the recordings of channel {0}", Channel.Name);
                await FilterRecordings(Channel, new List<RecordFile>(), null, recordFileTypes);
                DisplayStatus = DisplayStatus.Offline;
            }
        }

        private static ITimelineDataItem ToTimelineItem(RecordFile file) => new TimelineDataType
        {
            StartTime = file.StartDate,
            EndTime = file.EndDate,
            Name = file.ChannelName,
            RecordFileType = file.RecordFileType,
            StreamType = (StreamType)file.StreamType,
            Video = file.Video
        };

        public async Task CancellableChangeChannel(Channel channel, CancellationToken token, StreamType? streamType = null, AspectRatio? aspectRatio = null, bool setAutomaticStream = true,
            bool forceRestart = false, FisheyeType? fisheyeType = null, FisheyeVisualization? fisheyeVisualization = null, bool isFinishedLoading = false, bool isPlaylist = false)
        {
            // A running playback is stopped before the channel changes, and the token is checked
            // only after that stop.
            if (!IsStopped)
                await Stop();
            token.ThrowIfCancellationRequested();
            if (streamType.HasValue)
                StreamType = streamType.Value;
            // Clearing Channel makes FilterRecordings see a different channel and take the new
            // one's names, even when the same channel is passed again.
            Channel = null;
            // Empty recordings leave the timeline clear until a search for the new channel runs.
            await FilterRecordings(channel, new List<RecordFile>(), null, RecordFileTypes);
        }
        #endregion

        #region Playback
        /// <summary>
        /// Plays the recordings from the given time (the first recording when the time is outside
        /// them) at the given speed; the outer task ends when the device was asked, the inner one when
        /// it started.
        /// </summary>
        public Task<Task> StartPlayback(DateTime baseChannelTime, float speed)
        {
            // The inner task is the running StartPlaybackAsync, and Seek awaits it before pausing
            // again.
            return Task.FromResult(StartPlaybackAsync(baseChannelTime, speed));
        }

        private async Task StartPlaybackAsync(DateTime time, float speed)
        {
            // With no channel or no recordings of the chosen types, nothing is played and the
            // state is left as it is.
            if (Channel == null || RecordFiles.Count == 0)
                return;
            if (!RecordFiles.Any(f => f.StartDate <= time && f.EndDate >= time))
                time = RecordFiles.FirstOrDefault(f => f.StartDate > time)?.StartDate ?? RecordFiles[0].StartDate;
            if (!IsStopped)
                await StopDevicePlayback();
            CameraPlaybackViewModel holder;
            lock (Playing)
                Playing.TryGetValue(Channel.Id, out holder);
            // Another instance holding this channel is stopped first and keeps its time; the lock
            // covers only the lookup, not the await.
            if (holder != null && holder != this)
                await holder.Stop(true);
            DisplayStatus = DisplayStatus.Loading;
            // A recording of this computer is played from its file, the others from the device.
            var video = RecordFiles.FirstOrDefault(f => f.StartDate <= time && f.EndDate >= time)?.Video;
            try
            {
                if (video != null)
                {
                    // The end callback stops this instance on a pool thread and keeps its time.
                    await _deviceService.StartLocalPlayback(Handle, video, () => Task.Run(() => Stop(true)), null, IsPlayingBackwards, OnDeviceTime);
                    _localVideo = video;
                    _deviceService.SetLocalPlaybackTime(Handle, video, time);
                    _deviceService.PlayLocalPlayback(Handle, video);
                }
                else
                    await _deviceService.StartExternalPlayback(Handle, Channel, time, IsPlayingBackwards ? RecordFiles[0].StartDate : QueryEndDate, RecordFiles, null, IsPlayingBackwards, StreamType, OnDeviceTime);
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Failed to play channel {0}", Channel.Name);
                DisplayStatus = DisplayStatus.Offline;
                // After a failure nothing is recorded in Playing and the channel stays stopped.
                return;
            }
            _speed = speed;
            // The device starts at normal speed, so _deviceSpeed is reset to 1, and
            // UpdatePlaybackSpeed below sends the steps up to the chosen speed.
            _deviceSpeed = 1;
            lock (Playing)
                Playing[Channel.Id] = this;
            lock (_timeLock)
            {
                // Time and flags change under _timeLock, so a report that arrives during this
                // block waits and then sees IsPlaying true.
                CurrentTime = time;
                IsStopped = false;
                IsPlaying = true;
            }
            DisplayStatus = DisplayStatus.Standby;
            if (speed != 1)
                UpdatePlaybackSpeed();
            ApplyVolume();
        }

        /// <summary>The time the device's player reports; a paused or stopped channel keeps its own.</summary>
        private void OnDeviceTime(DateTime time)
        {
            lock (_timeLock)
            {
                // Reports that come while paused or stopped are dropped; this check and the write
                // share the lock with Pause and StopDevicePlayback.
                if (!IsPlaying) return;
                CurrentTime = time;
            }
            // Playback stops and keeps its time when it reaches the query end, the end of the last
            // recording, or the query start while going backwards. The stop runs on a pool thread
            // rather than inside the device's callback.
            if (time >= QueryEndDate || (RecordFiles.Count > 0 && time >= RecordFiles.Max(f => f.EndDate)) || (IsPlayingBackwards && time <= QueryStartDate))
                Task.Run(() => Stop(true));
        }

        public void Pause()
        {
            lock (_timeLock)
            {
                // When already paused or stopped, nothing is sent to the device.
                if (!IsPlaying) return;
                IsPlaying = false;
            }
            // The local player is used while a local file plays, otherwise the device playback.
            if (_localVideo != null) _deviceService.PauseOrResumeLocalPlayback(Handle, true, _localVideo);
            else _deviceService.PauseOrResumePlayback(Handle, true, Channel);
        }

        public void Resume(DateTime? timeToSync = null)
        {
            // A stopped channel starts again at the sync time, or at its current time without one;
            // the start is not awaited.
            if (IsStopped)
            {
                StartPlayback(timeToSync ?? CurrentTime, Speed);
                return;
            }
            if (timeToSync.HasValue)
                CurrentTime = timeToSync.Value;
            if (_localVideo != null) _deviceService.PauseOrResumeLocalPlayback(Handle, false, _localVideo);
            else _deviceService.PauseOrResumePlayback(Handle, false, Channel);
            // IsPlaying is set only after the resume call, so time reports that arrive before it
            // are dropped.
            lock (_timeLock)
                IsPlaying = true;
        }

        public async Task Stop(bool keepTime = false, bool mustOnlyStop = false)
        {
            // A channel that is already stopped does nothing, so a second Stop keeps the time it
            // has.
            if (IsStopped) return;
            await StopDevicePlayback();
            // mustOnlyStop leaves the time untouched, as keepTime does.
            if (mustOnlyStop) return;
            if (!keepTime)
                CurrentTime = RecordFiles.Count > 0 ? RecordFiles[0].StartDate : QueryStartDate;
        }

        private async Task StopDevicePlayback()
        {
            lock (_timeLock)
            {
                // The flags are cleared first, under the lock, so time reports stop before the
                // device is told.
                IsPlaying = false;
                IsStopped = true;
            }
            lock (Playing)
                if (Channel != null && Playing.TryGetValue(Channel.Id, out var holder) && holder == this)
                    Playing.Remove(Channel.Id);
            try
            {
                // _localVideo is cleared before the await, so later calls take the device path.
                var video = _localVideo;
                _localVideo = null;
                if (video != null)
                    await _deviceService.StopLocalPlayback(Handle, video);
                else
                    await _deviceService.StopExternalPlayback(Channel, Handle);
            }
            catch (Exception ex)
            {
                // A failed stop is only logged; the flags already say stopped.
                logger.Error(ex, "Failed to stop the playback of channel {0}", Channel?.Name);
            }
        }

        /// <summary>
        /// Moves the playback to the time: a playing channel plays again from there, a paused one
        /// waits there, paused, and a stopped one only takes the time. A time before the query
        /// start is refused when testCorrectPlaybackTime asks it.
        /// </summary>
        public async Task Seek(DateTime Time, bool testCorrectPlaybackTime = true)
        {
            // Both bounds are inclusive, so QueryEndDate itself is accepted.
            if (testCorrectPlaybackTime && (Time < QueryStartDate || Time > QueryEndDate))
                return;
            if (!IsStopped)
            {
                // The pause state is read before restarting, because StartPlaybackAsync sets
                // IsPlaying to true; a paused channel is paused again once the new start has
                // ended.
                bool paused = !IsPlaying;
                var inner = await StartPlayback(Time, Speed);
                await inner;
                if (paused) Pause();
            }
            else
            {
                // A stopped channel only moves its time, and a later Resume starts from there.
                CurrentTime = Time;
            }
        }

        public void StepByStep()
        {
            // The playback is paused first, and then the step call goes to the device playback by
            // Channel and Handle.
            if (IsPlaying) Pause();
            _deviceService.StepExternalPlayback(Channel, Handle);
        }

        public void StepByStepBack()
        {
            if (IsPlaying) Pause();
            _deviceService.StepBackwardsExternalPlayback(Channel, Handle);
        }

        public void SetVolume(int volume)
        {
            // Example: 150 becomes 100 and -5 becomes 0. The value is kept even while stopped, and
            // ApplyVolume applies it on the next start.
            _volume = Math.Max(0, Math.Min(100, volume));
            OnPropertyChanged(nameof(Volume));
            ApplyVolume();
        }

        /// <summary>The playing channel's sound at the volume, as the live cell's audio; none at 0.</summary>
        private void ApplyVolume()
        {
            if (IsStopped || Channel == null) return;
            try
            {
                // A volume of 0 stops the audio instead of setting the level to zero.
                if (_volume == 0)
                {
                    _deviceService.StopAudio(Channel);
                    return;
                }
                // Audio is started again on every change, and then the level is set.
                _deviceService.StartAudio(Handle, Channel);
                _deviceService.SetVolume(Channel, Handle, _volume);
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Failed to set the sound of channel {0}", Channel.Name);
            }
        }

        public void SetPlayBackDirection(bool playingBackwards)
        {
            IsPlayingBackwards = playingBackwards;
            // While stopped, the direction is only stored; the next start picks its end time by
            // it.
            if (!IsStopped)
                _deviceService.ReversePlayback(Channel, Handle, playingBackwards);
        }

        /// <summary>
        /// Tells the device the speed: one step (direction 1 faster, -1 slower) a doubling from the
        /// speed it plays at.
        /// </summary>
        public void UpdatePlaybackSpeed(bool repeatSetSpeed = false)
        {
            if (IsStopped || Channel == null) return;
            try
            {
                // Example: from a device speed of 1, a Speed of 4 gives log2(4) = 2, so two faster
                // steps; from 2, a Speed of 0.5 gives log2(0.25) = -2, so two slower steps. A
                // Speed of 3 from 1 rounds log2(3) ≈ 1.58 to 2 steps.
                int steps = (int)Math.Round(Math.Log(Speed / _deviceSpeed, 2));
                for (int i = 0; i < Math.Abs(steps); i++)
                    _deviceService.SetExternalPlaybackSpeed(Channel, Handle, Speed, Math.Sign(steps), false);
                // Recorded only after all steps were sent, so a throw leaves the old value.
                _deviceSpeed = Speed;
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Failed to set the playback speed of channel {0}", Channel.Name);
            }
        }

        public Task<bool> AddChannelToSynchronizationGroup()
        {
            // A channel without a device is not added, and the result is false.
            if (Channel?.Device == null) return Task.FromResult(false);
            _deviceService.OpenPlaybackGroup(Channel.Device);
            // The channel joins the group paused when it isn't playing.
            return Task.FromResult(_deviceService.AddChannelToPlaybackGroup(Channel, Handle, !IsPlaying));
        }

        public Task ResumePlaybackGroup()
        {
            if (Channel?.Device != null)
                _deviceService.PausePlayGroup(false, Channel.Device);
            // Resume runs after the group is unpaused; a stopped channel starts again instead.
            Resume();
            return Task.CompletedTask;
        }

        private void OnDownloadingVideoChanged(object sender, VideoChangedArgs e)
        {
            // Only download events for this channel's Id are taken.
            if (Channel == null || e.Video?.ChannelId != Channel.Id) return;
            DownloadingVideo = e.Video;
            IsDownloading = e.Video.IsDownloading;
            // The finish event is raised on every report for this channel that says the download
            // is not running.
            if (!IsDownloading)
                VideoDownloadFinished?.Invoke(this, EventArgs.Empty);
        }

        public override void Deactivate()
        {
            // Stops without awaiting and keeps the time; StopDevicePlayback logs any failure of
            // the device call.
            _ = Stop(true);
        }

        public override void OnClosed()
        {
            // Unsubscribes before stopping, so no download event reaches a closed tab.
            _deviceService.DownloadingVideoChanged -= OnDownloadingVideoChanged;
            Deactivate();
            base.OnClosed();
        }
        #endregion
    }
}
