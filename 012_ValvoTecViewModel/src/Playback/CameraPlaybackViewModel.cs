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
        private readonly object _timeLock = new object();
        private Channel _channel;
        private DisplayStatus _displayStatus = DisplayStatus.Standby;
        private DateTime _queryStartDate;
        private DateTime _queryEndDate;
        private DateTime _currentTime;
        private bool _isPlaying;
        private bool _isStopped = true;
        private bool _isPlayingBackwards;
        private bool _isDownloading;
        private float _speed = 1;
        private int _volume = 50;
        private int _downloadedSize;
        private long _totalSize;
        private ITimelineDataItem _currentTimelineItem;

        /// <summary>Every type of recording.</summary>
        public static List<RecordFileType> AllTypes => Enum.GetValues(typeof(RecordFileType)).Cast<RecordFileType>().ToList();

        public CameraPlaybackViewModel(IDeviceService deviceService) : base(deviceService)
        {
            _deviceService.DownloadingVideoChanged += OnDownloadingVideoChanged;
            TimeLineDataItems = new ObservableCollection<ITimelineDataItem>();
            FoundTimelineDataItemsList = new List<ITimelineDataItem>();
            RecordFiles = new List<RecordFile>();
            FoundRecordingsList = new List<RecordFile>();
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
                CurrentTimelineItem = TimeLineDataItems.FirstOrDefault(i => i.StartTime <= value && i.EndTime >= value);
            }
        }

        public string CurrentTimePC
        {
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
            set { SetVolume(value); }
        }

        public float Speed
        {
            get => _speed;
            set
            {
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
            if (channel != null && channel != Channel)
            {
                Channel = channel;
                ChannelName = channel.Name;
                DeviceName = channel.Device?.Name;
            }
            FoundRecordingsList = recordFiles ?? new List<RecordFile>();
            FoundTimelineDataItemsList = timelineDataItems ?? FoundRecordingsList.Select(ToTimelineItem).ToList();
            RecordFileTypes = recordFileTypes ?? AllTypes;
            RecordFiles = FoundRecordingsList.Where(f => RecordFileTypes.Contains(f.RecordFileType)).OrderBy(f => f.StartDate).ToList();
            TimeLineDataItems.Clear();
            foreach (var item in FoundTimelineDataItemsList.Where(i => RecordFileTypes.Contains(i.RecordFileType)).OrderBy(i => i.StartTime))
                TimeLineDataItems.Add(item);
            OnPropertyChanged(nameof(RecordFiles));
            OnPropertyChanged(nameof(TimeLineDataItems));
            if (IsStopped)
                CurrentTime = RecordFiles.Count > 0 ? RecordFiles[0].StartDate : QueryStartDate;
            return Task.CompletedTask;
        }

        /// <summary>
        /// Asks the device (and this computer, by the timeline type) for the channel's recordings in
        /// the query span and filters them.
        /// </summary>
        public async Task Search(List<RecordFileType> recordFileTypes, CancellationToken token)
        {
            if (Channel == null) return;
            DisplayStatus = DisplayStatus.Loading;
            try
            {
                var found = await _deviceService.GetRecordFileList(Channel, QueryStartDate, QueryEndDate, new List<RecordFileType> { RecordFileType.All }, token, TimelineType, StreamType);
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
            if (!IsStopped)
                await Stop();
            token.ThrowIfCancellationRequested();
            if (streamType.HasValue)
                StreamType = streamType.Value;
            Channel = null;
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
            return Task.FromResult(StartPlaybackAsync(baseChannelTime, speed));
        }

        private async Task StartPlaybackAsync(DateTime time, float speed)
        {
            if (Channel == null || RecordFiles.Count == 0)
                return;
            if (!RecordFiles.Any(f => f.StartDate <= time && f.EndDate >= time))
                time = RecordFiles.FirstOrDefault(f => f.StartDate > time)?.StartDate ?? RecordFiles[0].StartDate;
            if (!IsStopped)
                await StopDevicePlayback();
            DisplayStatus = DisplayStatus.Loading;
            try
            {
                await _deviceService.StartExternalPlayback(Handle, Channel, time, IsPlayingBackwards ? RecordFiles[0].StartDate : QueryEndDate, RecordFiles, null, IsPlayingBackwards, StreamType, OnDeviceTime);
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Failed to play channel {0}", Channel.Name);
                DisplayStatus = DisplayStatus.Offline;
                return;
            }
            _speed = speed;
            lock (_timeLock)
            {
                CurrentTime = time;
                IsStopped = false;
                IsPlaying = true;
            }
            DisplayStatus = DisplayStatus.Standby;
            if (speed != 1)
                UpdatePlaybackSpeed();
        }

        /// <summary>The time the device's player reports; a paused or stopped channel keeps its own.</summary>
        private void OnDeviceTime(DateTime time)
        {
            lock (_timeLock)
            {
                if (!IsPlaying) return;
                CurrentTime = time;
            }
            if (time >= QueryEndDate || (RecordFiles.Count > 0 && time >= RecordFiles.Last().EndDate) || (IsPlayingBackwards && time <= QueryStartDate))
                Task.Run(() => Stop(true));
        }

        public void Pause()
        {
            lock (_timeLock)
            {
                if (!IsPlaying) return;
                IsPlaying = false;
            }
            _deviceService.PauseOrResumePlayback(Handle, true, Channel);
        }

        public void Resume(DateTime? timeToSync = null)
        {
            if (IsStopped)
            {
                StartPlayback(timeToSync ?? CurrentTime, Speed);
                return;
            }
            if (timeToSync.HasValue)
                CurrentTime = timeToSync.Value;
            _deviceService.PauseOrResumePlayback(Handle, false, Channel);
            lock (_timeLock)
                IsPlaying = true;
        }

        public async Task Stop(bool keepTime = false, bool mustOnlyStop = false)
        {
            if (IsStopped) return;
            await StopDevicePlayback();
            if (mustOnlyStop) return;
            if (!keepTime)
                CurrentTime = RecordFiles.Count > 0 ? RecordFiles[0].StartDate : QueryStartDate;
        }

        private async Task StopDevicePlayback()
        {
            lock (_timeLock)
            {
                IsPlaying = false;
                IsStopped = true;
            }
            try
            {
                await _deviceService.StopExternalPlayback(Channel, Handle);
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Failed to stop the playback of channel {0}", Channel?.Name);
            }
        }

        /// <summary>
        /// Moves the playback to the time: a playing channel plays again from there, a paused or
        /// stopped one only takes the time. A time before the query start is refused when
        /// testCorrectPlaybackTime asks it.
        /// </summary>
        public async Task Seek(DateTime Time, bool testCorrectPlaybackTime = true)
        {
            if (testCorrectPlaybackTime && (Time < QueryStartDate || Time > QueryEndDate))
                return;
            if (IsPlaying)
            {
                var inner = await StartPlayback(Time, Speed);
                await inner;
            }
            else
            {
                CurrentTime = Time;
            }
        }

        public void StepByStep()
        {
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
            _volume = Math.Max(0, Math.Min(100, volume));
            OnPropertyChanged(nameof(Volume));
        }

        public void SetPlayBackDirection(bool playingBackwards)
        {
            IsPlayingBackwards = playingBackwards;
            if (!IsStopped)
                _deviceService.ReversePlayback(Channel, Handle, playingBackwards);
        }

        /// <summary>
        /// Tells the device the speed: faster than normal is direction 1, slower -1.
        /// </summary>
        public void UpdatePlaybackSpeed(bool repeatSetSpeed = false)
        {
            if (IsStopped || Channel == null) return;
            try
            {
                _deviceService.SetExternalPlaybackSpeed(Channel, Handle, Speed, Speed > 1 ? 1 : Speed < 1 ? -1 : 0, repeatSetSpeed);
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Failed to set the playback speed of channel {0}", Channel.Name);
            }
        }

        public Task<bool> AddChannelToSynchronizationGroup()
        {
            if (Channel?.Device == null) return Task.FromResult(false);
            _deviceService.OpenPlaybackGroup(Channel.Device);
            return Task.FromResult(_deviceService.AddChannelToPlaybackGroup(Channel, Handle, !IsPlaying));
        }

        public Task ResumePlaybackGroup()
        {
            if (Channel?.Device != null)
                _deviceService.PausePlayGroup(false, Channel.Device);
            Resume();
            return Task.CompletedTask;
        }

        private void OnDownloadingVideoChanged(object sender, VideoChangedArgs e)
        {
            if (Channel == null || e.Video?.ChannelId != Channel.Id) return;
            DownloadingVideo = e.Video;
            IsDownloading = e.Video.IsDownloading;
            if (!IsDownloading)
                VideoDownloadFinished?.Invoke(this, EventArgs.Empty);
        }

        public override void Deactivate()
        {
            _ = Stop(true);
        }

        public override void OnClosed()
        {
            _deviceService.DownloadingVideoChanged -= OnDownloadingVideoChanged;
            Deactivate();
            base.OnClosed();
        }
        #endregion
    }
}
