/*
 * Drives the live view tab: a grid of camera displays shaped by a layout, with PTZ control, live
 * event playback and favorite alarm outputs. Setting Layout rebuilds the grid. OpenVisualization
 * sets the layout, then puts each stored channel into the display at the matching cell index;
 * CurrentComposition goes the other way to save the grid. A playlist runs a one-shot timer per
 * visualization, and the timer's callback goes through the view manager to open the next one.
 * Displays call back through the parent methods to change, swap, expand or close channels.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using ValvoTec.Core;
using ValvoTec.Core.Events;
using ValvoTec.Core.Service;
using ValvoTec.Core.ViewModel;
using ValvoTec.Core.ViewModel.Visualization;
using ValvoTec.Core.Wrappers;
using ValvoTec.Model.Devices;
using ValvoTec.Model.Layouts;
using ValvoTec.Model.LiveEvents;
using ValvoTec.Model.LiveEvents.Enums;
using ValvoTec.ViewModel.Commands;
using ValvoTec.ViewModel.Helpers;

namespace ValvoTec.ViewModel.Visualization
{
    /// <summary>
    /// The live view tab: a grid of camera displays in the shape of a layout, filled from a saved
    /// visualization, a playlist of them or the device tree.
    /// </summary>
    public class VisualizationWindowViewModel : TabViewModel, IVisualizationWindowViewModel
    {
        private readonly IDeviceService _deviceService;
        protected readonly ILayoutService _layoutService;
        private readonly ISystemSettingsService _settingsService;
        private readonly IDeviceSettingsService _deviceSettingsService;
        private readonly ILiveEventManagerService _liveEventManagerService;
        private Layout _layout;
        private CameraGridItem _selectedCameraGridItem;
        private string _currentVisualizationName;
        private bool _isFullscreen, _isExpanded, _isPlaying, _isPtzShowing, _liveEventsEnabled;
        /// <summary>
        /// A one-shot timer for the current playlist entry; it is replaced on each step and
        /// disposed on stop.
        /// </summary>
        private Timer _playlistTimer;
        /// <summary>
        /// Position in PlayingPlaylist.LayoutCompositions of the visualization being shown.
        /// </summary>
        private int _playlistIndex;
        private LayoutPlaylist _playingPlaylist;

        public VisualizationWindowViewModel(IViewManager viewManager, IDeviceService deviceService, ILayoutService layoutService,
            ISystemSettingsService settingsService, IDeviceSettingsService deviceSettingsService,
            ILayoutSelectorViewModel layoutSelectorViewModel, IPtzControlViewModel ptzControlViewModel,
            IDeviceTreeViewModel<Channel> deviceTreeViewModel = null, ILiveEventManagerService liveEventManagerService = null) : base(viewManager)
        {
            _deviceService = deviceService;
            _layoutService = layoutService;
            _settingsService = settingsService;
            _deviceSettingsService = deviceSettingsService;
            _liveEventManagerService = liveEventManagerService;
            LayoutSelectorViewModel = layoutSelectorViewModel;
            LayoutSelectorViewModel.CameraDisplayParent = this;
            PtzControlViewModel = ptzControlViewModel;
            DeviceTreeViewModel = deviceTreeViewModel;
            if (DeviceTreeViewModel != null)
            {
                DeviceTreeViewModel.DisplayParent = this;
                Children.Add(DeviceTreeViewModel);
            }
            Visualizations = new ObservableCollection<LayoutComposition>(_layoutService.GetAllVisualizations());
            LayoutPlaylists = new ObservableCollection<LayoutPlaylist>(_layoutService.GetAllLayoutPlaylists());
            UpdateFavoriteAlarmChannels();
            // The visualization marked as default opens at start; without one, the grid starts as
            // 2 by 2, and the Layout setter then creates four displays.
            var first = Visualizations.FirstOrDefault(v => v.IsDefault);
            if (first != null)
                OpenVisualization(first);
            else
                Layout = new Layout { RowSize = 2, ColumnSize = 2 };
        }

        #region Properties
        public ObservableCollection<CameraGridItem> CameraGridItems { get; } = new ObservableCollection<CameraGridItem>();
        public CameraGridItem SelectedCameraGridItem
        {
            get => _selectedCameraGridItem;
            set
            {
                // The PTZ panel follows the selection: no selection, or content that is not a
                // CameraBaseViewModel, gives it a null channel.
                Set(ref _selectedCameraGridItem, value);
                if (PtzControlViewModel != null)
                    PtzControlViewModel.SelectedChannel = (value?.Content as CameraBaseViewModel)?.Channel;
            }
        }
        public Layout Layout
        {
            get => _layout;
            set
            {
                // The grid is rebuilt on every set, even when the same layout is set again.
                _layout = value;
                OnPropertyChanged();
                RefreshGrid();
            }
        }
        public bool IsFullscreen { get => _isFullscreen; private set => Set(ref _isFullscreen, value); }
        /// <summary>
        /// The grid has a window of its own (GridFullscreenView), so the tab does not go full screen.
        /// </summary>
        public bool IsGridFullScreen { get; set; }
        public ObservableCollection<LayoutComposition> Visualizations { get; }
        public ObservableCollection<LayoutPlaylist> LayoutPlaylists { get; }
        public bool IsRestoring { get; set; }
        public bool IsAuthorized { get; set; } = true;
        public string CurrentVisualizationName { get => _currentVisualizationName; set => Set(ref _currentVisualizationName, value); }
        public bool IsPlaying { get => _isPlaying; set => Set(ref _isPlaying, value); }
        public bool IsPtzShowing { get => _isPtzShowing; set => Set(ref _isPtzShowing, value); }
        /// <summary>
        /// True only while the view manager reports this tab as its current visualization.
        /// </summary>
        public bool IsFocused => _viewManager.GetVisualizationModel() == this;
        public bool IsExpanded { get => _isExpanded; set => Set(ref _isExpanded, value); }
        public bool LiveEventsEnabled
        {
            get => _liveEventsEnabled;
            set
            {
                // This is taken before Set changes the field, since only a change from on to off
                // must send the empty filter list.
                var switchedOff = _liveEventsEnabled && !value;
                Set(ref _liveEventsEnabled, value);
                ConfigureLiveEvents();
                // Switched off here: the service stops receiving (and its devices listening).
                if (switchedOff)
                    SetLiveEventsFilters();
            }
        }
        /// <summary>
        /// The live event types the tab can receive, and those chosen (all by default).
        /// </summary>
        public List<LiveEventsType> LiveEventsTypes { get; } = Enum.GetValues(typeof(LiveEventsType)).Cast<LiveEventsType>().ToList();
        /// <summary>
        /// OpenVisualization replaces this from the composition's comma-separated text, and
        /// CurrentComposition joins it back the same way.
        /// </summary>
        public List<LiveEventsType> SelectedLiveEventsTypes { get; set; } = Enum.GetValues(typeof(LiveEventsType)).Cast<LiveEventsType>().ToList();
        public List<LiveEventsDescription> LiveEventsDescriptionList { get; set; } = new List<LiveEventsDescription>();
        public bool Is3dPositionActivated { get => PtzControlViewModel?.Is3dPositionActivated ?? false; set { if (PtzControlViewModel != null) PtzControlViewModel.Is3dPositionActivated = value; } }
        public bool IsMouseSimulatorActivated => PtzControlViewModel?.IsMouseSimulatorActivated ?? false;
        public IPtzControlViewModel PtzControlViewModel { get; }
        public LayoutPlaylist PlayingPlaylist { get => _playingPlaylist; set => Set(ref _playingPlaylist, value); }
        public ILayoutSelectorViewModel LayoutSelectorViewModel { get; }
        public IDeviceTreeViewModel<Channel> DeviceTreeViewModel { get; }
        /// <summary>
        /// How long a playlist shows a visualization that has no Duration of its own.
        /// </summary>
        public TimeSpan PlaylistInterval { get; set; } = TimeSpan.FromSeconds(30);
        public ObservableCollection<AlarmChannel> FavoriteAlarmChannels { get; } = new ObservableCollection<AlarmChannel>();
        #endregion

        #region Commands
        /// <summary>
        /// Runs a camera display's command on the selected display, by the command's name.
        /// </summary>
        public ICommand ActionCommand => new DelegateCommand(o =>
            (SelectedCameraGridItem?.Content?.GetType().GetProperty(o as string ?? "")?.GetValue(SelectedCameraGridItem.Content) as ICommand)?.Execute(null));
        /// <summary>
        /// ▶ plays the playlist as it is stored now; no playlist stops the one playing.
        /// </summary>
        public ICommand PlaylistCommand => new DelegateCommand(o =>
        {
            // Any parameter that is not a playlist, null included, stops playback.
            if (!(o is LayoutPlaylist playlist))
            {
                StopPlaylist();
                return;
            }
            // The list is reloaded so the stored playlist with the same Id, with its latest edits,
            // is played; the passed object is used only when no stored one matches.
            RefreshPlaylists();
            ChangePlaylist(LayoutPlaylists.FirstOrDefault(p => p.Id == playlist.Id) ?? playlist);
        });
        public ICommand VisualizationCommand => new DelegateCommand(o => { if (o is LayoutComposition composition) OpenVisualization(composition); });
        public ICommand DeleteVisualizationCommand => new DelegateCommand(o =>
        {
            if (!(o is LayoutComposition composition))
                return;
            // The stored visualization is deleted first, then its menu entry is removed.
            _layoutService.Delete(composition);
            Visualizations.Remove(composition);
        });
        /// <summary>
        /// The composition modal opens with the tab's grid (unsaved, under the visualization's name) and saves it;
        /// the tab takes the name it was saved under, over which it saves next time.
        /// </summary>
        public ICommand SaveVisualizationCommand => new DelegateCommand(o =>
        {
            // A name given as parameter wins over the current one; a fresh composition is filled
            // from the grid each time.
            var composition = CurrentComposition(new LayoutComposition { Name = o as string ?? CurrentVisualizationName });
            _viewManager.ShowLayoutCompositionModal(composition, false, saved =>
            {
                // Cancelling leaves the tab's name and the list as they were.
                if (!saved)
                    return;
                CurrentVisualizationName = composition.Name;
                RefreshVisualizations();
            });
        });
        /// <summary>
        /// With no playlist given, the one playing is edited; both can be null.
        /// </summary>
        public ICommand EditPlaylistCommand => new DelegateCommand(o => _viewManager.AddLayoutPlaylistTab(this, o as LayoutPlaylist ?? PlayingPlaylist));
        /// <summary>
        /// Favorites are reread only when the modal closes as accepted.
        /// </summary>
        public ICommand EditFavoriteOutputCommand => new DelegateCommand(o => { if (_viewManager.ShowEditFavoriteOutput()) UpdateFavoriteAlarmChannels(); });
        #endregion

        /// <summary>
        /// Displays are in cell order by Index, not by collection order; SwapChannels depends on
        /// this, since it only exchanges Index values.
        /// </summary>
        public IEnumerable<CameraDisplayViewModel> Displays => CameraGridItems.OrderBy(i => i.Index).Select(i => (CameraDisplayViewModel)i.Content);

        /// <summary>
        /// Places the displays in the layout's cells: those in a cell run, the others stop.
        /// </summary>
        public void RefreshGrid()
        {
            if (Layout == null)
                return;
            // Items are only added, never removed: going from 2 by 2 to 3 by 3 adds indexes 4 to
            // 8, and going back to 2 by 2 keeps all nine items for the helper to lay out.
            for (int index = CameraGridItems.Count; index < Layout.RowSize * Layout.ColumnSize; index++)
                CameraGridItems.Add(new CameraGridItem(NewDisplay(), 0, 0, 1, 1, index));
            // A new layout always ends the expanded view, which is why Expand and CloseChannel
            // call this to give the grid back.
            IsExpanded = false;
            CameraGridHelper.SetItemsToFitLayout(Layout, CameraGridItems);
            // A smaller layout hides the selected cell: the selection goes to the first cell shown.
            if (SelectedCameraGridItem == null || SelectedCameraGridItem.Column == 9)
                SelectedCameraGridItem = CameraGridItems.OrderBy(i => i.Index).FirstOrDefault(i => i.Column != 9);
            OnPropertyChanged(nameof(CameraGridItems));
        }

        /// <summary>
        /// A new display; the PTZ panel follows the channel of the selected one.
        /// </summary>
        private CameraDisplayViewModel NewDisplay()
        {
            var display = new CameraDisplayViewModel(_viewManager, _deviceService, this, _settingsService, _deviceSettingsService, _layoutService);
            // The selection setter only sees a change of cell; this handler follows later channel
            // changes inside the selected display.
            display.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(display.Channel) && SelectedCameraGridItem?.Content == display && PtzControlViewModel != null)
                    PtzControlViewModel.SelectedChannel = display.Channel;
            };
            return display;
        }

        /// <summary>
        /// Opens a saved visualization: its layout and the channel of each cell.
        /// </summary>
        public void OpenVisualization(LayoutComposition composition)
        {
            // A composition without a Layout gets a plain one from its Rows and Columns; setting
            // it rebuilds the grid before the channels are placed.
            Layout = composition.Layout ?? new Layout { RowSize = composition.Rows, ColumnSize = composition.Columns };
            var displays = Displays.ToList();
            for (int index = 0; index < displays.Count; index++)
            {
                // A cell is matched by Count against the display's position in cell order; no
                // entry, or a channel id the service cannot find, passes null to that display.
                var channelIndex = composition.LayoutChannelIndexes.FirstOrDefault(i => i.Count == index);
                var channel = channelIndex == null ? null : _deviceService.GetChannelById(channelIndex.ChannelId);
                if (channel != null)
                {
                    // The fisheye settings saved per cell are copied onto the channel object
                    // before it is shown.
                    channel.FisheyeType = channelIndex.FisheyeType;
                    channel.FisheyeVisualization = channelIndex.FisheyeVisualization;
                }
                // The returned task is not awaited, so the loop does not wait for each display to
                // start.
                _ = displays[index].ShowChannel(channel);
            }
            CurrentVisualizationName = composition.Name;
            if (!string.IsNullOrEmpty(composition.LiveEventsTypesSelected))
            {
                // Each comma-separated name is parsed back to its enum value; a name that is not
                // in the enum makes Enum.Parse throw.
                SelectedLiveEventsTypes = composition.LiveEventsTypesSelected.Split(',').Select(t => (LiveEventsType)Enum.Parse(typeof(LiveEventsType), t)).ToList();
                OnPropertyChanged(nameof(SelectedLiveEventsTypes));
            }
            // This is set after the types, so ConfigureLiveEvents sends the new selection.
            LiveEventsEnabled = composition.LiveEventsEnabled;
            ShowName(composition.Name);
        }

        /// <summary>
        /// The tab takes the visualization's name.
        /// </summary>
        protected virtual void ShowName(string name) => _viewManager.ChangeTabNamePlano(name, this);

        /// <summary>
        /// Loads the stored composition by name so that saving updates it, or starts a new one with
        /// that name when none is stored or the name is null.
        /// </summary>
        private LayoutComposition StoredComposition(string name)
            => (name == null ? null : _layoutService.GetLayoutCompositionByName(name)) ?? new LayoutComposition { Name = name };

        /// <summary>
        /// Writes the grid into the composition: its layout and the channel of each cell.
        /// </summary>
        protected LayoutComposition CurrentComposition(LayoutComposition composition)
        {
            // The composition keeps a layout row of its own: the grid's sizes and merged cells are copied into it.
            composition.Layout = composition.Layout ?? new Layout();
            composition.Layout.RowSize = Layout.RowSize;
            composition.Layout.ColumnSize = Layout.ColumnSize;
            composition.Layout.RowSeparatorData = Layout.RowSeparatorData;
            composition.Layout.ColumnSeparatorData = Layout.ColumnSeparatorData;
            composition.Rows = Layout.RowSize;
            composition.Columns = Layout.ColumnSize;
            composition.LiveEventsEnabled = LiveEventsEnabled;
            composition.LiveEventsTypesSelected = string.Join(",", SelectedLiveEventsTypes);
            // The composition's stored cell rows are deleted through the layout service before new
            // ones are built; rows with Id 0 are skipped.
            foreach (var old in composition.LayoutChannelIndexes.Where(i => i.Id != 0).ToList())
                _layoutService.Delete(old);
            // Only cells with a channel that are not in column 9 are saved; Count keeps the cell
            // index that OpenVisualization matches, and X and Y keep the column and row.
            composition.LayoutChannelIndexes = CameraGridItems.Where(i => ((CameraBaseViewModel)i.Content).Channel != null && i.Column != 9)
                .Select(i => new LayoutChannelIndex
                {
                    ChannelId = ((CameraBaseViewModel)i.Content).Channel.Id,
                    Count = i.Index,
                    X = i.Column,
                    Y = i.Row,
                    FisheyeType = ((CameraDisplayViewModel)i.Content).FisheyeMountType,
                    FisheyeVisualization = ((CameraDisplayViewModel)i.Content).FisheyeVisualizationId
                }).ToList();
            return composition;
        }

        private void RefreshVisualizations()
        {
            Visualizations.Clear();
            _layoutService.GetAllVisualizations().ForEach(Visualizations.Add);
        }

        /// <summary>
        /// The playlists as stored now: those made or edited since the tab opened.
        /// </summary>
        public void RefreshPlaylists()
        {
            LayoutPlaylists.Clear();
            _layoutService.GetAllLayoutPlaylists().ForEach(LayoutPlaylists.Add);
        }

        #region Playlist
        public void ChangePlaylist(LayoutPlaylist playlist, bool showModal = true, bool isFinishedLoading = false)
        {
            StopPlaylist();
            // A null playlist or one with no compositions stops the old one and starts nothing.
            if (playlist?.LayoutCompositions.Count > 0 != true)
                return;
            PlayingPlaylist = playlist;
            IsPlaying = true;
            _playlistIndex = 0;
            ShowPlaylistComposition();
        }

        /// <summary>
        /// Opens the playlist's visualization at the index, and the next one when its Duration is over.
        /// </summary>
        private void ShowPlaylistComposition()
        {
            var composition = PlayingPlaylist.LayoutCompositions[_playlistIndex];
            OpenVisualization(composition);
            // A Duration of 45 gives 45 seconds; 0 or less uses PlaylistInterval, which is 30
            // seconds unless changed.
            var duration = composition.Duration > 0 ? TimeSpan.FromSeconds(composition.Duration) : PlaylistInterval;
            // The timer fires once, on a thread-pool thread, so the callback goes through the view
            // manager's Invoke before touching the grid.
            _playlistTimer = new Timer(o => _viewManager.Invoke(NextPlaylistVisualization), null, duration, Timeout.InfiniteTimeSpan);
        }

        private void NextPlaylistVisualization()
        {
            var compositions = PlayingPlaylist?.LayoutCompositions;
            // A timer firing after StopPlaylist, or after the playlist has emptied, does nothing.
            if (!IsPlaying || !(compositions?.Count > 0))
                return;
            _playlistTimer?.Dispose();
            // The index wraps around: with three compositions it runs 0, 1, 2, 0.
            _playlistIndex = (_playlistIndex + 1) % compositions.Count;
            ShowPlaylistComposition();
        }

        private void StopPlaylist()
        {
            _playlistTimer?.Dispose();
            _playlistTimer = null;
            IsPlaying = false;
        }

        public LayoutPlaylist CopyCurrentPlaylist()
        {
            var copy = new LayoutPlaylist { Name = PlayingPlaylist?.Name };
            // With no playlist playing, the copy gets one entry built from the grid over the
            // stored visualization of the current name; building it deletes that composition's
            // stored cell rows through the layout service.
            copy.LayoutCompositions.AddRange(PlayingPlaylist?.LayoutCompositions ?? new List<LayoutComposition> { CurrentComposition(StoredComposition(CurrentVisualizationName)) });
            return copy;
        }
        #endregion

        #region ICameraDisplayParent
        public void ChangeChannel(ChannelWrapper channelWrapper, StreamType streamType)
        {
            // The selected display gets the channel; only with no selection does the first empty
            // display get it.
            var display = (SelectedCameraGridItem?.Content ?? Displays.FirstOrDefault(d => d.Channel == null)) as CameraDisplayViewModel;
            _ = display?.ShowChannel(channelWrapper.Content as Channel, streamType);
        }

        public void ChangeChannels(DeviceWrapper device, StreamType streamType)
            => ShowChannels(Displays.FirstOrDefault(d => d.Channel == null && CameraGridItems.First(i => i.Content == d).Column != 9), device.Channels.Select(c => c.Content as Channel), streamType);

        public void ChangeChannels(ICameraBaseViewModel cameraViewModel, ChannelWrapper channelWrapper)
        {
            // The display the channel was dropped on becomes the selection; a display not in the
            // grid keeps the old one.
            SelectedCameraGridItem = CameraGridItems.FirstOrDefault(i => i.Content == cameraViewModel) ?? SelectedCameraGridItem;
            _ = (cameraViewModel as CameraDisplayViewModel)?.ShowChannel(channelWrapper.Content as Channel);
        }

        public void ChangeChannels(ICameraBaseViewModel cameraViewModel, DeviceWrapper device)
            => ShowChannels(cameraViewModel, device.Channels.Select(c => c.Content as Channel), null);

        public void ChangeChannels(ICameraBaseViewModel cameraViewModel, DeviceGroupWrapper deviceGroup)
            => ShowChannels(cameraViewModel, deviceGroup.Devices.SelectMany(d => d.Channels).Select(c => c.Content as Channel), null);

        /// <summary>
        /// Shows the channels in the displays of the grid from the given one on.
        /// </summary>
        private void ShowChannels(ICameraBaseViewModel first, IEnumerable<Channel> channels, StreamType? streamType)
        {
            // SkipWhile drops the displays before the given one, and a null first starts at the
            // top. Zip stops at whichever runs out first: five channels starting at cell 2 of a 2
            // by 2 grid fill cells 2 and 3 only.
            var displays = Displays.Where(d => CameraGridItems.First(i => i.Content == d).Column != 9).SkipWhile(d => first != null && d != first);
            foreach (var (display, channel) in displays.Zip(channels.Where(c => c != null), (d, c) => (d, c)))
                _ = display.ShowChannel(channel, streamType);
        }

        public void SwapChannels(ICameraBaseViewModel cameraViewModel, ICameraBaseViewModel cameraViewModel2)
        {
            var first = CameraGridItems.First(i => i.Content == cameraViewModel);
            var second = CameraGridItems.First(i => i.Content == cameraViewModel2);
            (first.Index, second.Index) = (second.Index, first.Index);
            RefreshGrid();
        }

        /// <summary>
        /// A display closes its channel: an expanded one gives the grid back.
        /// </summary>
        public void CloseChannel(ICameraBaseViewModel cameraViewModel)
        {
            // Closing any other display, or one in a normal grid, leaves the layout as it is.
            if (IsExpanded && SelectedCameraGridItem?.Content == cameraViewModel)
                RefreshGrid();
        }

        public void CloseAllChannels()
        {
            // Every display, hidden cells included, is given null, and the tab no longer names a
            // visualization.
            foreach (var display in Displays)
                _ = display.ShowChannel(null);
            CurrentVisualizationName = null;
        }

        public void Fullscreen() => IsFullscreen = true;

        public void ExitFullscreen() => IsFullscreen = false;

        /// <summary>
        /// The display fills the grid, or the grid comes back when it already does.
        /// </summary>
        public void Expand(ICameraBaseViewModel cameraDisplay)
        {
            if (IsExpanded)
            {
                RefreshGrid();
                return;
            }
            // The other displays are deactivated; RefreshGrid later brings the grid back.
            CameraGridHelper.ExpandCameraDisplay(cameraDisplay, CameraGridItems);
            foreach (var item in CameraGridItems.Where(i => i.Content != cameraDisplay))
                item.Content.Deactivate();
            IsExpanded = true;
        }

        public void SelectNextDisplay(ICameraBaseViewModel cameraViewModel)
            => SelectNextDisplay((CameraGridItems.FirstOrDefault(i => i.Content == cameraViewModel)?.Index ?? -1) + 1);

        public void SelectNextDisplay(int index)
            => SelectedCameraGridItem = CameraGridItems.FirstOrDefault(i => i.Index == index % Math.Max(1, Layout.RowSize * Layout.ColumnSize)) ?? SelectedCameraGridItem;

        /// <summary>
        /// A display's view was made again (moved to another window): its stream goes on there.
        /// </summary>
        public void DisplayLoaded(ICameraBaseViewModel cameraViewModel)
        {
            // Displays in column 9 stay inactive; a display not in the grid gives null here, which
            // is not 9, so it is activated.
            if (CameraGridItems.FirstOrDefault(i => i.Content == cameraViewModel)?.Column != 9)
                cameraViewModel.Activate();
        }

        public void StartRecording(ICameraBaseViewModel cameraDisplayViewModel)
        {
            // The toggle command is run only when the display is not already recording, so a
            // second call does not stop it.
            if (cameraDisplayViewModel is CameraDisplayViewModel display && !display.IsRecording)
                display.ToggleRecorderCommand.Execute(null);
        }
        #endregion

        /// <summary>
        /// Shows or hides the PTZ panel.
        /// </summary>
        public void Toggle() => IsPtzShowing = !IsPtzShowing;

        public void DisconectDevice()
        {
            var device = (SelectedCameraGridItem?.Content as CameraBaseViewModel)?.Channel?.Device;
            if (device != null)
                _deviceService.DisconnectDevice(device);
        }

        public void ReconectDevice()
        {
            var device = (SelectedCameraGridItem?.Content as CameraBaseViewModel)?.Channel?.Device;
            // The task returned by ConnectDevice is not awaited.
            if (device != null)
                _ = _deviceService.ConnectDevice(device, false);
        }

        /// <summary>
        /// Live events of the visualization's channels start an instant playback on their display.
        /// </summary>
        public void ConfigureLiveEvents()
        {
            if (_liveEventManagerService == null)
                return;
            // The handler is removed first, so repeated calls never leave it attached twice.
            _liveEventManagerService.LiveEventActivated -= OnLiveEventActivated;
            if (LiveEventsEnabled)
            {
                _liveEventManagerService.LiveEventActivated += OnLiveEventActivated;
                SetLiveEventsFilters();
            }
        }

        public void SetLiveEventsFilters()
        {
            // When disabled, an empty list is sent; ToList hands the service a copy of the
            // selection.
            _liveEventManagerService?.SelectLiveEventsReception(LiveEventsEnabled ? SelectedLiveEventsTypes.ToList() : new List<LiveEventsType>());
        }

        /// <summary>
        /// The display showing the event's device and channel plays back what led to it.
        /// </summary>
        private void OnLiveEventActivated(object sender, LiveEventArgs e)
        {
            var (deviceId, number) = EventSource(e);
            // The first display showing the event's device and channel number gets the event;
            // events for channels not on screen are dropped.
            var display = Displays.FirstOrDefault(d => d.Channel != null && d.Channel.DeviceId == deviceId && d.Channel.Number == number);
            if (display != null)
                _viewManager.Invoke(() => display.StartLiveEventsInstantPlayback(e.TriggerDate));
        }

        private static (long? deviceId, int? number) EventSource(LiveEventArgs e)
        {
            // Detection and face events carry their own device and channel number; any other event
            // is traced through its video's channel, and missing parts give null values.
            switch (e.EventInfo)
            {
                case ObjectDetectionModel detection: return (detection.Device?.Id, detection.ChannelNumber);
                case FaceRecognizedModel face: return (face.Device?.Id, face.ChannelNumber);
                case FaceUnrecognizedModel face: return (face.Device?.Id, face.ChannelNumber);
                default: return (e.Video?.Channel?.DeviceId, e.Video?.Channel?.Number);
            }
        }

        public void UpdateFavoriteAlarmChannels()
        {
            // The list is rebuilt in place, since the property has no setter and the view stays
            // bound to the same instance.
            FavoriteAlarmChannels.Clear();
            foreach (var channel in _deviceService.GetAllAlarmChannelOutputs().Where(c => c.IsFavoriteItem))
                FavoriteAlarmChannels.Add(channel);
        }

        public override void OnClosed()
        {
            // The timer is stopped and the tab detaches from the event service before each display
            // closes, so no callback reaches a closed display.
            StopPlaylist();
            if (_liveEventManagerService != null)
                _liveEventManagerService.LiveEventActivated -= OnLiveEventActivated;
            foreach (var display in Displays)
                display.OnClosed();
            base.OnClosed();
        }
    }
}
