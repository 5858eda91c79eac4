/*
 * Drives the playback tab. SetChannels puts the chosen channels into a near-square grid of
 * CameraPlaybackViewModel cells and starts Search, which hands every channel the query span,
 * source and stream type and searches them all in parallel under one token. The transport commands
 * act on Targets: the selected channel alone, or every channel while IsPlayingSync is on. Changing
 * a recording-type filter refilters what the channels already found without asking the device
 * again. The wizard, export, smart search and tutorial open through the view manager with copies
 * of the search parameters, and the display-parent methods rebuild, swap or close cells.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using ValvoTec.Core;
using ValvoTec.Core.Service;
using ValvoTec.Core.ViewModel;
using ValvoTec.Core.ViewModel.Visualization;
using ValvoTec.Core.Wrappers;
using ValvoTec.Core.Wrappers.Playback;
using ValvoTec.Model;
using ValvoTec.Model.Devices;
using ValvoTec.Model.Layouts;
using ValvoTec.ViewModel.Commands;
using ValvoTec.ViewModel.Helpers;

namespace ValvoTec.ViewModel.Playback
{
    /// <summary>
    /// The playback tab: the channels chosen (one cell each), the span and types searched on the
    /// device, the transport of the selected channel or of all of them in sync, the export of a
    /// span, the smart search and the tutorial.
    /// </summary>
    public class PlaybackViewModel : TabViewModel, IPlaybackViewModel
    {
        private readonly IDeviceService _deviceService;
        private readonly ISystemSettingsService _systemSettingsService;
        /// <summary>
        /// Replaced at every Search; cancelling it stops the former search's channels and keeps
        /// that search from clearing IsLoading.
        /// </summary>
        private CancellationTokenSource _search = new CancellationTokenSource();
        private CameraGridItem _selectedCameraGridItem;
        private PlaybackSearchParameters _searchParameters;
        /// <summary>
        /// One cell until SetChannels sizes the grid to the channels.
        /// </summary>
        private Layout _layout = new Layout { RowSize = 1, ColumnSize = 1 };
        private bool _isFullscreen;
        private bool _isPlayingSync;
        private bool _isPlayingBackwards;
        private bool _isLoading;
        private int _volume = 50;
        /// <summary>
        /// The volume ToggleAudioCommand returns to when unmuting.
        /// </summary>
        private int _volumeBeforeMute = 50;
        private float _speed = 1;

        public PlaybackViewModel(IViewManager viewManager, IDeviceService deviceService, ISystemSettingsService systemSettingsService, ILayoutSelectorViewModel layoutSelectorViewModel = null)
            : base(viewManager)
        {
            _deviceService = deviceService;
            _systemSettingsService = systemSettingsService;
            // The optional layout selector gets this tab as its display parent.
            LayoutSelectorViewModel = layoutSelectorViewModel;
            if (LayoutSelectorViewModel != null)
                LayoutSelectorViewModel.CameraDisplayParent = this;
            CameraGridItems = new ObservableCollection<CameraGridItem>();
            // Set through the property so that its change event is subscribed.
            SearchParameters = new PlaybackSearchParameters();
        }

        #region Properties
        public ObservableCollection<CameraGridItem> CameraGridItems { get; }

        /// <summary>The channels' playbacks with their cells (the view reads Content.DisplayStatus).</summary>
        public IEnumerable<(CameraPlaybackViewModel Content, CameraGridItem Cell)> CameraPlaybacksShowing =>
            CameraGridItems.Where(i => i.Content is CameraPlaybackViewModel).Select(i => ((CameraPlaybackViewModel)i.Content, i)).ToList();

        /// <summary>
        /// Read anew from the cells on every use; callers that close channels take a copy first.
        /// </summary>
        private IEnumerable<CameraPlaybackViewModel> Cameras => CameraGridItems.Select(i => i.Content).OfType<CameraPlaybackViewModel>();

        public CameraGridItem SelectedCameraGridItem
        {
            get => _selectedCameraGridItem;
            // Raises SelectedCameraPlayback too, since it is read from the selected cell.
            set { _selectedCameraGridItem = value; OnPropertyChanged(); OnPropertyChanged(nameof(SelectedCameraPlayback)); }
        }

        public ICameraPlaybackViewModel SelectedCameraPlayback => SelectedCameraGridItem?.Content as ICameraPlaybackViewModel;

        /// <summary>The grid's shape; the channels take its cells in order, those left over stop.</summary>
        public Layout Layout
        {
            get => _layout;
            // The helper fits the existing cells to the new shape before the change is raised.
            set { _layout = value; CameraGridHelper.SetItemsToFitLayout(value, CameraGridItems); OnPropertyChanged(); }
        }

        public bool IsFullscreen
        {
            get => _isFullscreen;
            private set { _isFullscreen = value; OnPropertyChanged(); }
        }

        /// <summary>The span and the types of recording searched; changing a type filters again.</summary>
        public PlaybackSearchParameters SearchParameters
        {
            get => _searchParameters;
            set
            {
                // The old parameters are unsubscribed, so their later changes no longer refilter.
                // The new value must not be null, since it is subscribed to right away.
                if (_searchParameters != null) _searchParameters.PropertyChanged -= OnSearchParameterChanged;
                _searchParameters = value;
                _searchParameters.PropertyChanged += OnSearchParameterChanged;
                OnPropertyChanged();
                OnPropertyChanged(nameof(QueryStartDate));
                OnPropertyChanged(nameof(QueryEndDate));
                OnPropertyChanged(nameof(TimelineStartDate));
                // The query and timeline dates are all read from the parameters, so each of them
                // is raised here.
                OnPropertyChanged(nameof(TimelineEndDate));
            }
        }

        public DateTime QueryStartDate
        {
            get => SearchParameters.StartDate;
            // Writes into the current parameters and raises the timeline start that mirrors it.
            set { SearchParameters.StartDate = value; OnPropertyChanged(); OnPropertyChanged(nameof(TimelineStartDate)); }
        }

        public DateTime QueryEndDate
        {
            get => SearchParameters.EndDate;
            set { SearchParameters.EndDate = value; OnPropertyChanged(); OnPropertyChanged(nameof(TimelineEndDate)); }
        }

        public DateTime TimelineStartDate => QueryStartDate;

        public DateTime TimelineEndDate => QueryEndDate;

        /// <summary>
        /// In ticks, as ShowExport compares them; an end not after the start means no span is
        /// chosen.
        /// </summary>
        public long ExportStartDate { get; set; }

        public long ExportEndDate { get; set; }

        public ILayoutSelectorViewModel LayoutSelectorViewModel { get; }

        public bool IsPlayingSync
        {
            get => _isPlayingSync;
            set { _isPlayingSync = value; OnPropertyChanged(); }
        }

        public bool IsPlayingBackwards
        {
            get => _isPlayingBackwards;
            set { _isPlayingBackwards = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// Its setter raises nothing; Expand raises the change itself.
        /// </summary>
        public bool IsExpanding { get; set; }

        public int Volume
        {
            get => _volume;
            set
            {
                _volume = value;
                // Only the selected channel's volume changes, even while playing in sync.
                SelectedCameraPlayback?.SetVolume(value);
                OnPropertyChanged();
            }
        }

        /// <summary>The speed of the selected channel, or of every channel in sync.</summary>
        public float Speed
        {
            get => _speed;
            set
            {
                _speed = value;
                // Applied to Targets, so in sync every channel takes the same speed.
                foreach (var camera in Targets())
                    camera.Speed = value;
                OnPropertyChanged();
            }
        }

        public bool IsLoading
        {
            get => _isLoading;
            set { _isLoading = value; OnPropertyChanged(); }
        }

        public bool IsSeekingChannel { get; set; }
        #endregion

        #region Commands
        /// <summary>
        /// Each read of a command builds a new DelegateCommand. On load the tutorial opens only
        /// while the setting asks for it.
        /// </summary>
        public ICommand OnLoad => new DelegateCommand(o =>
        {
            if (_systemSettingsService.GetCurrentSettings().ShowTimelineTutorial)
                ShowTutorial();
        });

        public ICommand OpenWizardCommand => new DelegateCommand(o => OpenWizard());
        public ICommand ExportVideoCommandButton => new DelegateCommand(o => ShowExport());
        public ICommand ExportVideoCommand => new DelegateCommand(o =>
        {
            // A span passed in becomes the export span; without one the former span is kept.
            if (o is TimeSpanDownload span)
            {
                ExportStartDate = span.Start;
                ExportEndDate = span.End;
            }
            ShowExport();
        });

        public ICommand TogglePlaySyncCommand => new DelegateCommand(async o => await TogglePlaySync());
        public ICommand SmartSearchCommand => new DelegateCommand(o => OpenSmartSearch());
        public ICommand ReversePlaybackCommand => new DelegateCommand(o =>
        {
            // The tab's flag flips first and every target is set to it, so targets that differed
            // end up in the same direction.
            IsPlayingBackwards = !IsPlayingBackwards;
            foreach (var camera in Targets())
                camera.SetPlayBackDirection(IsPlayingBackwards);
        });
        public ICommand TogglePlayCommand => new DelegateCommand(async o => await TogglePlay());
        /// <summary>
        /// The targets stop one after another, each awaited before the next.
        /// </summary>
        public ICommand StopCommand => new DelegateCommand(async o => { foreach (var camera in Targets()) await camera.Stop(); });
        public ICommand StepCommand => new DelegateCommand(o => { foreach (var camera in Targets()) camera.StepByStep(); });
        public ICommand StepBackCommand => new DelegateCommand(o => { foreach (var camera in Targets()) camera.StepByStepBack(); });
        public ICommand ToggleAudioCommand => new DelegateCommand(o =>
        {
            // Example: at 70, muting keeps 70 and sets 0; toggling again restores 70. At 0 from
            // the slider, it restores the last value muted from (50 at first).
            if (Volume > 0) { _volumeBeforeMute = Volume; Volume = 0; }
            else Volume = _volumeBeforeMute;
        });
        public ICommand TutorialCommand => new DelegateCommand(o => ShowTutorial());
        #endregion

        #region Channels and search
        /// <summary>
        /// Puts each channel in a cell of its own and searches its recordings in the query span.
        /// </summary>
        public void SetChannels(List<Channel> channels)
        {
            // The old channels are closed from a copy, since the cells are cleared after.
            foreach (var camera in Cameras.ToList())
                camera.OnClosed();
            CameraGridItems.Clear();
            channels = channels ?? new List<Channel>();
            // The grid is near-square: 5 channels give columns ceil(sqrt 5)=3 and rows (5+2)/3=2;
            // none give 1 by 1. A null list is taken as empty.
            int columns = Math.Max(1, (int)Math.Ceiling(Math.Sqrt(channels.Count)));
            Layout = new Layout { ColumnSize = columns, RowSize = Math.Max(1, (channels.Count + columns - 1) / columns) };
            for (int i = 0; i < channels.Count; i++)
            {
                var camera = new CameraPlaybackViewModel(_deviceService) { Parent = this, Channel = channels[i], ChannelName = channels[i].Name, DeviceName = channels[i].Device?.Name };
                // Channel i goes to column i % columns and row i / columns, and keeps i as its
                // index.
                CameraGridItems.Add(new CameraGridItem(camera, i % columns, i / columns, 1, 1, i));
            }
            SelectedCameraGridItem = CameraGridItems.FirstOrDefault();
            OnPropertyChanged(nameof(CameraPlaybacksShowing));
            // The search runs without being awaited, so the grid shows at once.
            _ = Search();
        }

        /// <summary>Searches every channel's recordings in the query span, from the device and/or this computer.</summary>
        public async Task Search()
        {
            _search.Cancel();
            _search = new CancellationTokenSource();
            var token = _search.Token;
            IsLoading = true;
            // Both sources give All, this computer alone the external server, and anything else
            // (neither included too) the device.
            var timelineType = SearchParameters.IncludeThisPC && SearchParameters.IncludeDevice ? Core.Enums.TimelineType.All
                : SearchParameters.IncludeThisPC ? Core.Enums.TimelineType.ExternalServerService : Core.Enums.TimelineType.DevicePlayBack;
            var types = SelectedRecordFileTypes();
            // A span chosen on the former search's timeline is not one of this search.
            ExportStartDate = ExportEndDate = 0;
            await Task.WhenAll(Cameras.ToList().Select(camera =>
            {
                camera.QueryStartDate = QueryStartDate;
                camera.QueryEndDate = QueryEndDate;
                camera.TimelineType = timelineType;
                // Any stream type other than Main is searched as Sub.
                camera.StreamType = SearchParameters.StreamType == StreamType.Main ? StreamType.Main : StreamType.Sub;
                return camera.Search(types, token);
            }));
            // A newer search has cancelled this token and owns IsLoading, so only an uncancelled
            // search clears it.
            if (!token.IsCancellationRequested)
                IsLoading = false;
        }

        /// <summary>
        /// The types of the filters on; regular takes the continuous recordings the adapters report
        /// as All too.
        /// </summary>
        public List<RecordFileType> SelectedRecordFileTypes()
        {
            var p = SearchParameters;
            // All overrides the other filters; with every filter off the list is empty.
            if (p.IncludeAll)
                return CameraPlaybackViewModel.AllTypes;
            var types = new List<RecordFileType>();
            if (p.IncludeRegular) types.AddRange(new[] { RecordFileType.Regular, RecordFileType.Manual, RecordFileType.All });
            if (p.IncludeAlarm) types.Add(RecordFileType.Alarm);
            if (p.IncludeMotionDetection) types.Add(RecordFileType.Detect);
            if (p.IncludeIVS) types.Add(RecordFileType.Event);
            if (p.IncludePOS) types.Add(RecordFileType.POS);
            return types;
        }

        private void OnSearchParameterChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the recording-type flags refilter here; the source flags and the dates take
            // effect at the next Search.
            if (!e.PropertyName.StartsWith("Include") || e.PropertyName == nameof(PlaybackSearchParameters.IncludeThisPC) || e.PropertyName == nameof(PlaybackSearchParameters.IncludeDevice))
                return;
            var types = SelectedRecordFileTypes();
            foreach (var camera in Cameras)
                camera.FilterRecordings(camera.Channel, camera.FoundRecordingsList, camera.FoundTimelineDataItemsList, types);
        }

        private void OpenWizard()
        {
            // The wizard gets a copy, so cancelling it leaves the current parameters untouched.
            _viewManager.ShowPlaybackWizardModal(Cameras.Select(c => c.Channel).Where(c => c != null).ToList(), new PlaybackSearchParameters(SearchParameters), (confirmed, wizard) =>
            {
                if (!confirmed) return;
                // The parameters are set before SetChannels so that its search uses the new span
                // and filters.
                SearchParameters = new PlaybackSearchParameters(wizard.PlaybackSearchParameters);
                SetChannels(wizard.SelectedChannels);
            });
        }

        private void ShowTutorial()
        {
            // The modal's checkbox is written back into the current settings when it closes.
            _viewManager.ShowPlaybackTutorialModal(tutorial => _systemSettingsService.GetCurrentSettings().ShowTimelineTutorial = tutorial.ShowTimelineTutorial);
        }

        private void OpenSmartSearch()
        {
            var camera = SelectedCameraPlayback as CameraPlaybackViewModel;
            if (camera?.Channel == null) return;
            // The smart search window works on a copy of the parameters and gets the selected
            // channel's recordings and timeline.
            _viewManager.ShowSmartSearchWindow(camera.Channel, camera.RecordFiles, new PlaybackSearchParameters(SearchParameters), camera.TimeLineDataItems, this);
        }
        #endregion

        #region Playback
        /// <summary>The selected channel, or every channel while they play in sync.</summary>
        private List<CameraPlaybackViewModel> Targets()
        {
            // A new list on every call, so callers may iterate while channels change state.
            if (IsPlayingSync) return Cameras.ToList();
            return SelectedCameraPlayback is CameraPlaybackViewModel camera ? new List<CameraPlaybackViewModel> { camera } : new List<CameraPlaybackViewModel>();
        }

        private async Task TogglePlay()
        {
            var selected = SelectedCameraPlayback;
            if (selected == null) return;
            // Whether to pause is decided by the selected channel and applied to every target. In
            // sync, stopped channels start from the selected channel's time and the others resume
            // at it.
            bool pause = selected.IsPlaying;
            foreach (var camera in Targets())
            {
                if (pause) camera.Pause();
                else if (camera.IsStopped) await await camera.StartPlayback(IsPlayingSync ? selected.CurrentTime : camera.CurrentTime, Speed);
                else camera.Resume(IsPlayingSync ? selected.CurrentTime : (DateTime?)null);
            }
        }

        /// <summary>Turns the synchronised playback on (every channel from the selected one's time) or off.</summary>
        private async Task TogglePlaySync()
        {
            // The flag flips first. Turning sync off pauses every channel but the selected one;
            // with no channel selected the flag still flips and every channel pauses.
            IsPlayingSync = !IsPlayingSync;
            var selected = SelectedCameraPlayback;
            if (!IsPlayingSync || selected == null)
            {
                foreach (var camera in Cameras.Where(c => c != selected))
                    camera.Pause();
                return;
            }
            foreach (var camera in Cameras)
            {
                // Each channel starts from the selected channel's time and then joins the
                // synchronisation group, one channel at a time.
                await await camera.StartPlayback(selected.CurrentTime, Speed);
                await camera.AddChannelToSynchronizationGroup();
            }
        }

        public void Seek(ICameraPlaybackViewModel cameraViewModel, DateTime Time)
        {
            IsSeekingChannel = true;
            // In sync every channel seeks to the time, else only the one passed in.
            var cameras = IsPlayingSync ? Cameras.Cast<ICameraPlaybackViewModel>().ToList() : new List<ICameraPlaybackViewModel> { cameraViewModel };
            // Not awaited; IsSeekingChannel falls back to false when every seek has ended, whether
            // or not one failed.
            Task.WhenAll(cameras.Select(c => c.Seek(Time))).ContinueWith(t => IsSeekingChannel = false);
        }

        /// <summary>
        /// Falls back to the query start when no channel is selected.
        /// </summary>
        public DateTime GetLastPlaceTime() => SelectedCameraPlayback?.CurrentTime ?? QueryStartDate;

        /// <summary>
        /// Opens the download of a span of the selected channel (the export span, else its current
        /// recording) and downloads what the modal confirms.
        /// </summary>
        private void ShowExport()
        {
            var camera = SelectedCameraPlayback as CameraPlaybackViewModel;
            if (camera?.Channel == null) return;
            long start = ExportStartDate, end = ExportEndDate;
            // Without an export span the current timeline item is used, else the first one; with
            // neither, the span is the current time alone, start and end the same.
            if (end <= start)
            {
                var item = camera.CurrentTimelineItem ?? camera.TimeLineDataItems.FirstOrDefault();
                start = (item?.StartTime ?? camera.CurrentTime).Ticks;
                end = (item?.EndTime ?? camera.CurrentTime).Ticks;
            }
            // The confirmed download starts without being awaited.
            _viewManager.ShowDownloadRecordFileModal(camera, start, end, download => _ = Download(camera, download), false, camera.StreamType);
        }

        /// <summary>Asks the device for the span the download modal confirmed, into a video of this computer.</summary>
        public async Task<bool> Download(CameraPlaybackViewModel camera, IDownloadRecordFileViewModel download)
        {
            var channel = camera.Channel;
            bool started = await _deviceService.StartPlaybackDownloadByTime(channel.Device, channel, download.StartTime, download.EndTime, download.SearchedStreamType);
            if (!started)
                _viewManager.ShowErrorModal("ErrorTitle", "Modal_Error_Download");
            return started;
        }
        #endregion

        #region ICameraDisplayParent
        public void ChangeChannel(ChannelWrapper channelWrapper, StreamType streamType)
        {
            if (channelWrapper?.Content is Channel channel)
                SetChannels(Cameras.Select(c => c.Channel).Where(c => c != null && c.Id != channel.Id).Concat(new[] { channel }).ToList());
        }

        /// <summary>
        /// A null device or channel list closes every channel.
        /// </summary>
        public void ChangeChannels(DeviceWrapper device, StreamType streamType) => SetChannels(device?.Content?.Channels?.ToList());

        public void ChangeChannels(ICameraBaseViewModel cameraViewModel, ChannelWrapper channelWrapper) => ChangeChannel(channelWrapper, StreamType.Sub);

        public void ChangeChannels(ICameraBaseViewModel cameraViewModel, DeviceWrapper device) => ChangeChannels(device, StreamType.Sub);

        public void ChangeChannels(ICameraBaseViewModel cameraViewModel, DeviceGroupWrapper deviceGroup)
        {
            // Channels of every device in the group, one cell each; devices without channels add
            // none.
            SetChannels(deviceGroup?.Devices?.SelectMany(d => d.Content?.Channels ?? new List<Channel>()).ToList());
        }

        public void SwapChannels(ICameraBaseViewModel cameraViewModel, ICameraBaseViewModel cameraViewModel2)
        {
            var first = CameraGridItems.FirstOrDefault(i => i.Content == cameraViewModel);
            var second = CameraGridItems.FirstOrDefault(i => i.Content == cameraViewModel2);
            if (first == null || second == null) return;
            // Only the contents swap; each cell keeps its position and index.
            first.Content = cameraViewModel2;
            second.Content = cameraViewModel;
        }

        public void CloseChannel(ICameraBaseViewModel cameraViewModel)
        {
            var item = CameraGridItems.FirstOrDefault(i => i.Content == cameraViewModel);
            // A channel not in the grid is ignored. The layout is left as it is after the cell is
            // removed.
            if (item == null) return;
            (cameraViewModel as ViewModelBase)?.OnClosed();
            CameraGridItems.Remove(item);
            if (SelectedCameraGridItem == item)
                SelectedCameraGridItem = CameraGridItems.FirstOrDefault();
            OnPropertyChanged(nameof(CameraPlaybacksShowing));
        }

        public void CloseAllChannels() => SetChannels(null);

        public void Fullscreen() => IsFullscreen = true;

        public void ExitFullscreen() => IsFullscreen = false;

        public void Expand(ICameraBaseViewModel cameraDisplay)
        {
            // Toggles the expansion and selects the given display when it is in the grid;
            // otherwise the selection stays.
            IsExpanding = !IsExpanding;
            SelectedCameraGridItem = CameraGridItems.FirstOrDefault(i => i.Content == cameraDisplay) ?? SelectedCameraGridItem;
            OnPropertyChanged(nameof(IsExpanding));
        }

        public void SelectNextDisplay(ICameraBaseViewModel cameraViewModel)
        {
            var item = CameraGridItems.FirstOrDefault(i => i.Content == cameraViewModel);
            if (item != null) SelectNextDisplay(item.Index + 1);
        }

        public void SelectNextDisplay(int index)
        {
            if (CameraGridItems.Count > 0)
                SelectedCameraGridItem = CameraGridItems[index % CameraGridItems.Count];
        }

        public void DisplayLoaded(ICameraBaseViewModel cameraViewModel) => cameraViewModel.Activate();

        public void StartRecording(ICameraBaseViewModel cameraDisplayViewModel)
        {
        }
        #endregion

        public override void OnClosed()
        {
            // Cancels an outstanding search, then closes every channel from a copy of the list
            // before the base closes.
            _search.Cancel();
            foreach (var camera in Cameras.ToList())
                camera.OnClosed();
            base.OnClosed();
        }
    }
}
