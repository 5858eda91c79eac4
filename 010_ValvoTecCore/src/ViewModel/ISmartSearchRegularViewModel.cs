using ValvoTec.Core.Wrappers.Playback;
using ValvoTec.Model;
using ValvoTec.Model.Devices;
using ValvoTec.Model.DeviceSettings;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;

namespace ValvoTec.Core.ViewModel
{
    /// <summary>
    /// Contract for the playback smart search view, covering motion and face searches over a single
    /// channel's recordings.
    /// </summary>
    public interface ISmartSearchRegularViewModel : IRegularViewModelBase
    {
        #region Properties
        /// <summary>
        /// Camera-side smart search state used by this view.
        /// </summary>
        ICameraSmartSearchViewModel CameraSmartSearch { get; set; }
        /// <summary>
        /// Playback main viewmodel reference
        /// </summary>
        IPlaybackViewModel Parent { get; set; }
        /// <summary>
        /// Channel being played
        /// </summary>
        Channel Channel { get; set; }
        /// <summary>
        /// Is doing a search
        /// </summary>
        bool IsLoading { get; set; }
        /// <summary>
        /// Start search date
        /// </summary>
        DateTime QueryStartDate { get; set; }
        /// <summary>
        /// End search date
        /// </summary>
        DateTime QueryEndDate { get; set; }
        /// <summary>
        /// Timeline's start date
        /// </summary>
        DateTime TimelineStartDate { get; }
        /// <summary>
        /// Timeline's end date
        /// </summary>
        DateTime TimelineEndDate { get; }
        /// <summary>
        /// Is drawing a motion detection grid with the mouse
        /// </summary>
        bool IsDrawing { get; set; }
        /// <summary>
        /// Single/Multiple regions visibility
        /// </summary>
        Visibility MultipleRegionsVisibility { get; }
        /// <summary>
        /// Region selector viewmodel
        /// </summary>
        IRegionSelectorViewModel RegionSelectorViewModel { get; set; }
        /// <summary>
        /// Motion region
        /// </summary>
        List<MotionRegion> MotionRegion { get; set; }
        /// <summary>
        /// Sensitivity level
        /// </summary>
        int Sensitivity { get; set; }
        /// <summary>
        /// Threshold level
        /// </summary>
        int Threshold { get; set; }
        /// <summary>
        /// Name of the region
        /// </summary>
        string RegionName { get; set; }
        /// <summary>
        /// Rows count
        /// </summary>
        int Rows { get; set; }
        /// <summary>
        /// Columns count
        /// </summary>
        int Columns { get; set; }
        /// <summary>
        /// Is searching for records in the DVR
        /// </summary>
        bool IsSearching { get; set; }
        /// <summary>
        /// Assertivity level
        /// </summary>
        int Assertivity { get; set; }
        /// <summary>
        /// Is selected toggle button motion
        /// </summary>
        bool IsMotionToggleSelected { get; set; }
        /// <summary>
        /// Is selected toggle button facial
        /// </summary>
        bool IsFaceToggleSelected { get; set; }
        /// <summary>
        /// Path
        /// </summary>
        string Path { get; set; }
        /// <summary>
        /// Smart Search Parameters
        /// </summary>
        PlaybackSearchParameters SmartSearchParameters { get; set; }
        /// <summary>
        /// Apurar tipo do relógio
        /// </summary>
        bool IsClockType24 { get; }
        #endregion

        #region Commands
        /// <summary>
        /// Playback controls for the recording found by the search.
        /// </summary>
        ICommand TogglePlayCommand { get; }
        ICommand StopCommand { get; }
        ICommand StepCommand { get; }
        ICommand ToggleAudioCommand { get; }
        /// <summary>
        /// Redraws the motion grid drawn over the video, as RedrawMotionGrid does.
        /// </summary>
        ICommand RedrawMotionPositionGridCommand { get; }
        /// <summary>
        /// Switches mouse drawing of the motion grid on or off; see IsDrawing.
        /// </summary>
        ICommand SetGridDrawingCommand { get; }
        ICommand DeleteImageCommand { get; }
        /// <summary>
        /// Restarts the search with the current parameters; ClearSearchCommand drops the results.
        /// </summary>
        ICommand RestartSearchCommand { get; }
        ICommand ClearSearchCommand { get; }
        /// <summary>
        /// Downloads the recording for the selected result.
        /// </summary>
        ICommand DownloadRecordingCommand { get; }
        ICommand OpenMediaCommand { get; }
        ICommand FilterCommand { get; }
        /// <summary>
        /// Applies the drawn motion regions with Sensitivity and Threshold to the search.
        /// </summary>
        ICommand SetMotionDetectionCommand { get; }
        /// <summary>
        /// Runs a new search over QueryStartDate to QueryEndDate.
        /// </summary>
        ICommand ApplyNewSearchCommand { get; }
        /// <summary>
        /// Plays the selected motion result; PlaySelectedFaceCommand plays the selected face
        /// result.
        /// </summary>
        ICommand PlaySelectedItemCommand { get; }
        ICommand PlaySelectedFaceCommand { get; }
        #endregion

        #region Methods
        /// <summary>
        /// Initialize viewmodel with a channel and recordings
        /// </summary>
        /// <param name="channel"></param>
        /// <param name="recordFiles"></param>
        /// <param name="timelineDataItems"></param>
        void StartChannel(Channel channel, List<RecordFile> recordFiles, ObservableCollection<ITimelineDataItem> timelineDataItems);
        /// <summary>
        /// Redraw motion grid
        /// </summary>
        void RedrawMotionGrid();
        /// <summary>
        /// Show in fullscreen
        /// </summary>
        void FullScreen();
        /// <summary>
        /// Exit fullscreen 
        /// </summary>
        void ExitFullScreen();
        #endregion
    }
}
