/*
 * Keeps a channel's search span and the grid of cells drawn on the region selector, and passes
 * both to a CameraSmartSearchViewModel that plays and searches the channel's recordings.
 * StartChannel must come first: it gives the camera the channel, its names and the span, and
 * builds the ruler. The search command then hands over the drawn cells through RedrawMotionGrid,
 * copies the span again and asks the camera for the frames with motion. IsSearching and IsLoading
 * mark the wait.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using ValvoTec.Core;
using ValvoTec.Core.Enums;
using ValvoTec.Core.Service;
using ValvoTec.Core.ViewModel;
using ValvoTec.Model;
using ValvoTec.Model.DeviceSettings;
using ValvoTec.Model.Devices;
using ValvoTec.ViewModel.Commands;

namespace ValvoTec.ViewModel.Playback
{
    /// <summary>
    /// The smart search as a modal: a channel's span, the cells drawn on the region selector and the
    /// motion found in them (the search of CameraSmartSearchViewModel).
    /// </summary>
    public class SmartSearchModalViewModel : ModalViewModelBase, ISmartSearchModalViewModel
    {
        private Channel _channel;
        private bool _isLoading;
        private bool _isDrawing;
        private bool _isSearching;

        public SmartSearchModalViewModel(IViewManager viewManager, IDeviceService deviceService) : base(viewManager)
        {
            CameraSmartSearch = new CameraSmartSearchViewModel(deviceService);
            MotionRegion = new List<MotionRegion>();
            // The grid is 18 by 22 cells until a region selector is set, and RedrawMotionGrid then
            // takes the selector's size.
            Rows = 18;
            Columns = 22;
            var today = DateTime.Today;
            QueryStartDate = today;
            // The span is the whole current day, from midnight up to one tick before the next
            // midnight, so 00:00 through 23:59:59.9999999.
            QueryEndDate = today.AddDays(1).AddTicks(-1);
        }

        public override string TitleKey => "SmartSearch_Title";

        public ICameraSmartSearchViewModel CameraSmartSearch { get; set; }
        /// <summary>
        /// Valid only while CameraSmartSearch holds a CameraSmartSearchViewModel, as the
        /// constructor sets; any other value makes the cast throw.
        /// </summary>
        private CameraSmartSearchViewModel Camera => (CameraSmartSearchViewModel)CameraSmartSearch;

        public Channel Channel
        {
            get => _channel;
            set { _channel = value; OnPropertyChanged(); }
        }

        public bool IsLoading
        {
            get => _isLoading;
            set { _isLoading = value; OnPropertyChanged(); }
        }

        public DateTime QueryStartDate { get; set; }
        public DateTime QueryEndDate { get; set; }
        public DateTime TimelineStartDate => QueryStartDate;
        public DateTime TimelineEndDate => QueryEndDate;

        public bool IsDrawing
        {
            get => _isDrawing;
            set { _isDrawing = value; OnPropertyChanged(); }
        }

        public Visibility MultipleRegionsVisibility => MotionRegion.Count > 1 ? Visibility.Visible : Visibility.Collapsed;
        public IRegionSelectorViewModel RegionSelectorViewModel { get; set; }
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

        public ICommand TogglePlayCommand => new DelegateCommand(o =>
        {
            // Playing pauses, stopped starts the current item without waiting for it, and anything
            // else resumes.
            if (CameraSmartSearch.IsPlaying) CameraSmartSearch.Pause();
            else if (CameraSmartSearch.IsStopped) _ = CameraSmartSearch.PlayCurrentItem();
            else CameraSmartSearch.Resume();
        });
        public ICommand StopCommand => new DelegateCommand(o => CameraSmartSearch.Stop());
        public ICommand StepCommand => new DelegateCommand(o => CameraSmartSearch.StepByStep());
        /// <summary>
        /// Mutes when any volume is set, otherwise sets 50.
        /// </summary>
        public ICommand ToggleAudioCommand => new DelegateCommand(o => CameraSmartSearch.SetVolume(CameraSmartSearch.Volume > 0 ? 0 : 50));
        public ICommand RedrawMotionPositionGrid => new DelegateCommand(async o =>
        {
            // The cells and the grid size reach the camera before the search, so it searches the
            // cells drawn now.
            RedrawMotionGrid();
            IsSearching = IsLoading = true;
            try
            {
                // The span is copied again because the dates may have changed since StartChannel.
                CameraSmartSearch.QueryStartDate = QueryStartDate;
                CameraSmartSearch.QueryEndDate = QueryEndDate;
                await CameraSmartSearch.GetSmartSearchFrames();
            }
            catch (Exception)
            {
                _viewManager.ShowErrorModal("ErrorTitle", "SmartSearch_SearchFailed");
            }
            finally
            {
                // Cleared whether the search ended or failed, so the wait never stays shown.
                IsSearching = IsLoading = false;
            }
        });

        public void StartChannel(Channel channel)
        {
            Channel = channel;
            CameraSmartSearch.ChannelName = channel.Name;
            CameraSmartSearch.DeviceName = channel.Device?.Name;
            CameraSmartSearch.QueryStartDate = QueryStartDate;
            CameraSmartSearch.QueryEndDate = QueryEndDate;
            // No recordings and no timeline items are given here, and every recording type passes
            // the filter.
            Camera.FilterRecordings(channel, new List<RecordFile>(), null, CameraPlaybackViewModel.AllTypes);
            // The ruler is built without waiting, so StartChannel returns before it is done.
            _ = CameraSmartSearch.SetTimelineFromRecordingList();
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
                // Each row of Columns cells is read back to front: with 22 columns, cell 3 takes
                // selector cell 0 + 21 - 3 = 18, and cell 25 (row 1, column 3) takes 22 + 21 - 3 =
                // 40.
                Camera.SelectedAreas = cells.Select((cell, i) => cells[i - i % Columns + Columns - 1 - i % Columns]).ToList();
            }
            // Without a selector, the rows, columns and cells set last are pushed to the camera
            // again unchanged.
            CameraSmartSearch.GridRows = Rows;
            CameraSmartSearch.GridColumns = Columns;
            CameraSmartSearch.UpdateTimelineWithSelection();
        }

        public override void OnClosed()
        {
            (CameraSmartSearch as ViewModelBase)?.OnClosed();
            base.OnClosed();
        }
    }
}
