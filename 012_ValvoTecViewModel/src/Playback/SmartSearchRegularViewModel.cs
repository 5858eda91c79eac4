/*
 * Runs the smart search of one channel in its own window, keeping the span, the grid of cells
 * drawn on a region selector and the search options. It passes these to a
 * CameraSmartSearchViewModel that loads, searches and plays the channel's recordings. StartChannel
 * comes first and gives the camera the channel, its recordings and its timeline items. Search then
 * hands over the drawn cells, reloads the span through ApplySpan when the dates changed, and runs
 * either the motion search or the face search. The spans found can be played, opened or downloaded
 * through the parent playback view model.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using ValvoTec.Core;
using ValvoTec.Core.Enums;
using ValvoTec.Core.Service;
using ValvoTec.Core.ViewModel;
using ValvoTec.Core.Wrappers.Playback;
using ValvoTec.Model;
using ValvoTec.Model.DeviceSettings;
using ValvoTec.Model.Devices;
using ValvoTec.ViewModel.Commands;

namespace ValvoTec.ViewModel.Playback
{
    /// <summary>
    /// The smart search window of a channel: the span, the cells of the picture drawn on the region
    /// selector, the search of motion in them and the playback or download of the spans found.
    /// </summary>
    public class SmartSearchRegularViewModel : ViewModelBase, ISmartSearchRegularViewModel
    {
        private readonly IViewManager _viewManager;
        private IRegionSelectorViewModel _regionSelectorViewModel;
        private bool _isLoading;
        private bool _isDrawing;
        private bool _isSearching;
        /// <summary>
        /// Holds the WindowState as an int, and RegularWindowState casts it both ways.
        /// </summary>
        private int _windowState;
        private string _path;

        public SmartSearchRegularViewModel(IViewManager viewManager, IDeviceService deviceService)
        {
            _viewManager = viewManager;
            CameraSmartSearch = new CameraSmartSearchViewModel(deviceService);
            SmartSearchParameters = new PlaybackSearchParameters();
            MotionRegion = new List<MotionRegion>();
            Rows = 18;
            Columns = 22;
            // These are the defaults of the search settings, and the motion toggle starts on.
            Sensitivity = 3;
            Threshold = 10;
            IsMotionToggleSelected = true;
        }

        #region Properties
        public ICameraSmartSearchViewModel CameraSmartSearch { get; set; }
        private CameraSmartSearchViewModel Camera => (CameraSmartSearchViewModel)CameraSmartSearch;
        public IPlaybackViewModel Parent { get; set; }
        public Channel Channel { get; set; }

        public bool IsLoading
        {
            get => _isLoading;
            set { _isLoading = value; OnPropertyChanged(); }
        }

        public DateTime QueryStartDate
        {
            // The dates live in SmartSearchParameters, so replacing that object replaces the span
            // too.
            get => SmartSearchParameters.StartDate;
            set { SmartSearchParameters.StartDate = value; OnPropertyChanged(); }
        }

        public DateTime QueryEndDate
        {
            get => SmartSearchParameters.EndDate;
            set { SmartSearchParameters.EndDate = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// Read from the camera, which moves them when a span is applied; ApplySpan raises their
        /// change.
        /// </summary>
        public DateTime TimelineStartDate => CameraSmartSearch.TimelineStartDate;
        public DateTime TimelineEndDate => CameraSmartSearch.TimelineEndDate;

        public bool IsDrawing
        {
            get => _isDrawing;
            set { _isDrawing = value; OnPropertyChanged(); }
        }

        public Visibility MultipleRegionsVisibility => MotionRegion.Count > 1 ? Visibility.Visible : Visibility.Collapsed;

        /// <summary>The grid drawn on the picture: the search's rows and columns, its cells kept in the one region searched.</summary>
        public IRegionSelectorViewModel RegionSelectorViewModel
        {
            get => _regionSelectorViewModel;
            set
            {
                _regionSelectorViewModel = value;
                if (value != null)
                {
                    // The selector always gets at least one region to draw its cells into.
                    if (MotionRegion.Count == 0)
                        MotionRegion.Add(new MotionRegion());
                    // The selector takes this view model's grid size and region list, and
                    // RedrawMotionGrid later reads its size back.
                    value.Rows = Rows;
                    value.Columns = Columns;
                    value.MotionRegion = MotionRegion;
                }
                OnPropertyChanged();
            }
        }

        public List<MotionRegion> MotionRegion { get; set; }
        public int Sensitivity { get; set; }
        public int Threshold { get; set; }
        public string RegionName { get; set; }
        public int Rows { get; set; }
        public int Columns { get; set; }

        public bool IsSearching
        {
            get => _isSearching;
            set { _isSearching = value; OnPropertyChanged(); }
        }

        public int Assertivity { get; set; }
        public bool IsMotionToggleSelected { get; set; }
        public bool IsFaceToggleSelected { get; set; }

        /// <summary>The file of the face searched (the face search runs when the Face toggle is on).</summary>
        public string Path
        {
            get => _path;
            set { _path = value; OnPropertyChanged(); }
        }

        public PlaybackSearchParameters SmartSearchParameters { get; set; }
        public bool IsClockType24 => _viewManager.IsClockType24;

        public WindowState RegularWindowState
        {
            get => (WindowState)_windowState;
            set { _windowState = (int)value; OnPropertyChanged(); }
        }
        #endregion

        #region Commands
        /// <summary>
        /// Only a RegularWindowStateType parameter acts, and the state kept is the one the view
        /// manager returns.
        /// </summary>
        public ICommand SetWindowStateCommand => new DelegateCommand(o => { if (o is RegularWindowStateType state) RegularWindowState = _viewManager.SetRegularWindowState(this, state); });
        public ICommand TogglePlayCommand => new DelegateCommand(o =>
        {
            if (CameraSmartSearch.IsPlaying) CameraSmartSearch.Pause();
            else if (CameraSmartSearch.IsStopped) _ = CameraSmartSearch.PlayCurrentItem();
            else CameraSmartSearch.Resume();
        });
        public ICommand StopCommand => new DelegateCommand(o => CameraSmartSearch.Stop());
        public ICommand StepCommand => new DelegateCommand(o => CameraSmartSearch.StepByStep());
        public ICommand ToggleAudioCommand => new DelegateCommand(o => CameraSmartSearch.SetVolume(CameraSmartSearch.Volume > 0 ? 0 : 50));
        public ICommand RedrawMotionPositionGridCommand => new DelegateCommand(o => RedrawMotionGrid());
        public ICommand SetGridDrawingCommand => new DelegateCommand(o => IsDrawing = !IsDrawing);
        /// <summary>
        /// With Path null, File.Exists in Search is false, so the next search is by motion.
        /// </summary>
        public ICommand DeleteImageCommand => new DelegateCommand(o => { CameraSmartSearch.DeleteSnapshot(); Path = null; });
        public ICommand RestartSearchCommand => new DelegateCommand(o => Search());
        public ICommand ClearSearchCommand => new DelegateCommand(o =>
        {
            RegionSelectorViewModel?.ClearGridSelection();
            // An empty list rather than null, so the camera holds no cells until the next
            // RedrawMotionGrid.
            Camera.SelectedAreas = new List<bool>();
            CameraSmartSearch.ClearSearchContent();
        });
        public ICommand DownloadRecordingCommand => new DelegateCommand(o =>
        {
            // The item is the one passed, else the current one, else the first on the ruler; with
            // none there, nothing opens.
            var item = o as ITimelineDataItem ?? CameraSmartSearch.CurrentTimelineItem ?? CameraSmartSearch.TimeLineDataItems.FirstOrDefault();
            if (item == null) return;
            // The span goes as ticks. The chosen download reaches the parent only when that parent
            // is a PlaybackViewModel; otherwise it is dropped.
            _viewManager.ShowSmartDownloadRecordFileModal(CameraSmartSearch, item.StartTime.Value.Ticks, item.EndTime.Value.Ticks,
                download => (Parent as PlaybackViewModel)?.Download(Camera, download), true, Camera.StreamType);
        });
        /// <summary>
        /// Only items that carry a video are opened.
        /// </summary>
        public ICommand OpenMediaCommand => new DelegateCommand(o => { if (o is ITimelineDataItem item && item.Video != null) _viewManager.OpenSelectedMedia(item.Video); });
        public ICommand FilterCommand => new DelegateCommand(o => CameraSmartSearch.UpdateRecordListContentAsync());
        /// <summary>
        /// Changing the motion settings and restarting both run the same Search.
        /// </summary>
        public ICommand SetMotionDetectionCommand => new DelegateCommand(o => Search());
        /// <summary>
        /// The span is loaded without waiting, so the command returns at once.
        /// </summary>
        public ICommand ApplyNewSearchCommand => new DelegateCommand(o => _ = ApplySpan());
        public ICommand PlaySelectedItemCommand => new DelegateCommand(o => { if (o is ITimelineDataItem item) _ = CameraSmartSearch.CameraPlaySelectedItem(item); });
        public ICommand PlaySelectedFaceCommand => new DelegateCommand(o => { if (o is ITimelineDataItem item) _ = CameraSmartSearch.CameraPlaySelectedItem(item); });
        #endregion

        #region Methods
        public void StartChannel(Channel channel, List<RecordFile> recordFiles, ObservableCollection<ITimelineDataItem> timelineDataItems)
        {
            Channel = channel;
            CameraSmartSearch.Parent = this;
            CameraSmartSearch.ChannelName = channel.Name;
            CameraSmartSearch.DeviceName = channel.Device?.Name;
            CameraSmartSearch.QueryStartDate = QueryStartDate;
            CameraSmartSearch.QueryEndDate = QueryEndDate;
            // Null lists become empty ones, so the camera never gets null, and the timeline items
            // are copied into a new list.
            CameraSmartSearch.SmartBaseRecordingsList = recordFiles ?? new List<RecordFile>();
            CameraSmartSearch.SmartBaseTimelineDataItemsList = timelineDataItems?.ToList() ?? new List<ITimelineDataItem>();
            // Every recording type passes the filter before the recording is set up.
            Camera.FilterRecordings(channel, CameraSmartSearch.SmartBaseRecordingsList, CameraSmartSearch.SmartBaseTimelineDataItemsList, CameraPlaybackViewModel.AllTypes);
            CameraSmartSearch.InitializeRecording();
        }

        /// <summary>Takes the cells drawn and searches the motion in them over the span; with Face on and a picture, the face instead.</summary>
        private async void Search()
        {
            // Without a channel from StartChannel there is nothing to search.
            if (Channel == null) return;
            RedrawMotionGrid();
            IsSearching = IsLoading = true;
            try
            {
                // Dates changed without "Aplicar": the spans found play from the recordings of the span searched.
                if (QueryStartDate != CameraSmartSearch.QueryStartDate || QueryEndDate != CameraSmartSearch.QueryEndDate)
                    await ApplySpan();
                // The face search needs the Face toggle and a file at Path. File.Exists is false
                // for a null or missing path, and then the motion search runs.
                bool face = IsFaceToggleSelected && System.IO.File.Exists(Path);
                // A false result shows the no-motion message rather than an error, while a thrown
                // exception, from ApplySpan too, shows the error modal.
                if (!await (face ? Camera.GetFaceSearchFrames(System.IO.File.ReadAllBytes(Path), Assertivity) : CameraSmartSearch.GetSmartSearchFrames()))
                    _viewManager.ShowMessageModal("InfoTitle", "SmartSearch_NoMotionFound");
            }
            catch (Exception)
            {
                _viewManager.ShowErrorModal("ErrorTitle", "SmartSearch_SearchFailed");
            }
            finally
            {
                // Cleared on every way out, whether something was found, nothing was found or the
                // search failed.
                IsSearching = IsLoading = false;
            }
        }

        /// <summary>Takes the span of the dates: the channel's recordings in it, on the ruler.</summary>
        private Task ApplySpan()
        {
            // The camera gets the span before the new parameters and the recording list are asked
            // of it, so the date check in Search then finds the span applied.
            CameraSmartSearch.QueryStartDate = QueryStartDate;
            CameraSmartSearch.QueryEndDate = QueryEndDate;
            CameraSmartSearch.ApplyNewSearchParameters(Channel);
            // The load is started here and its task is returned, so Search can await the
            // recordings before searching while ApplyNewSearchCommand drops it.
            var recordings = CameraSmartSearch.SetTimelineFromRecordingList();
            // Raised as soon as the load starts, not when it ends.
            OnPropertyChanged(nameof(TimelineStartDate));
            OnPropertyChanged(nameof(TimelineEndDate));
            return recordings;
        }

        /// <summary>Gives the camera the cells chosen on the region selector.</summary>
        public void RedrawMotionGrid()
        {
            if (RegionSelectorViewModel != null)
            {
                Rows = RegionSelectorViewModel.Rows;
                Columns = RegionSelectorViewModel.Columns;
                // The selector counts its columns from the picture's right (its mouse-up mirrors them), the camera from the left.
                var cells = RegionSelectorViewModel.SelectedAreasList;
                // With 4 columns, the cells 0, 1, 2, 3 come from selector cells 3, 2, 1, 0, and
                // the cells 4 to 7 come from 7, 6, 5, 4.
                Camera.SelectedAreas = cells.Select((cell, i) => cells[i - i % Columns + Columns - 1 - i % Columns]).ToList();
            }
            // Without a selector, the last rows, columns and cells are pushed again before the
            // camera redraws its grid.
            CameraSmartSearch.GridRows = Rows;
            CameraSmartSearch.GridColumns = Columns;
            CameraSmartSearch.DrawMotionGrid();
        }

        /// <summary>
        /// Sets the state directly, without the view manager that SetWindowStateCommand goes
        /// through.
        /// </summary>
        public void FullScreen() => RegularWindowState = WindowState.Maximized;

        public void ExitFullScreen() => RegularWindowState = WindowState.Normal;
        #endregion

        public override void OnClosed()
        {
            (CameraSmartSearch as ViewModelBase)?.OnClosed();
            base.OnClosed();
        }
    }
}
