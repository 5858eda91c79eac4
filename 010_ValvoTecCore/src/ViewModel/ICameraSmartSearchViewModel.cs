/*
 * Declares what a smart-search camera exposes: query and timeline ranges, playback state, face and
 * motion timeline lists, motion detection frame info, a System.Drawing snapshot and the image and
 * grid sizes used for the motion grid. Parent links it to an ISmartSearchRegularViewModel.
 * Searching, filtering by RecordFileType, drawing the grid and playing a chosen timeline item are
 * methods. Several return Task or Task<bool>, so the caller gets the outcome only after awaiting.
 */
using System;
using System.Collections.Generic;
using ValvoTec.Model;
using ValvoTec.Model.Devices;
using System.Threading.Tasks;
using System.Windows.Input;
using ValvoTec.Core.Utils;
using ValvoTec.Core.Enums;
using System.Collections.ObjectModel;
using System.Timers;
using DrawingImage = System.Drawing.Image;
using DrawingColor = System.Drawing.Color;
using DrawingBrush = System.Drawing.Brush;
using Newtonsoft.Json;
using Timer = System.Timers.Timer;

namespace ValvoTec.Core.ViewModel
{
    public interface ICameraSmartSearchViewModel : ICameraBaseViewModel
    {
        DateTime QueryStartDate { get; set; }
        DateTime TimelineStartDate { get; }
        DateTime QueryEndDate { get; set; }
        DateTime TimelineEndDate { get; }
        DateTime CurrentTime { get; set; }
        bool IsPlaying { get; set; }
        bool IsStopped { get; set; }
        string DeviceName { get; set; }
        string ChannelName { get; set; }
        ISmartSearchRegularViewModel Parent { get; set; }
        bool IsMouseSimulatorActivated { get; set; }
        bool Is3dPositionActivated { get; set; }
        int Volume { get; set; }
        float Speed { get; set; }
        float RelativeSpeed { get; set; }
        int DownloadedSize { get; set; }
        long TotalSize { get; set; }
        Video DownloadingVideo { get; set; }
        ITimelineDataItem CurrentTimelineItem { get; set; }
        bool IsExternalPlayback { get; }
        bool IsDownloading { get; set; }
        ObservableCollection<ITimelineDataItem> TimeLineDataItems { get; set; }
        List<ITimelineDataItem> FaceTimelineDataItems { get; set; }
        List<ITimelineDataItem> MotionTimelineDataItems { get; set; }
        List<MotionDetectionInformation> MotionFrameInfoList { get; set; }
        List<ITimelineDataItem> SmartBaseTimelineDataItemsList { get; set; }
        List<ITimelineDataItem> FilteredTimelineDataItemsList { get; set; }
        TimeLineViewLevel TimeLineViewLevel { get; set; }
        List<RecordFileType> RecordFileTypes { get; set; }
        TimelineType TimelineType { get; set; }
        /// <summary>
        /// Typed through the DrawingImage alias, so it holds a System.Drawing.Image.
        /// </summary>
        DrawingImage Snapshot { get; set; }
        TaskCompletionSource<bool> PromiseTask { get; set; }
        List<RecordFile> SmartRecordingFiles { get; set; }
        List<RecordFile> SmartBaseRecordingsList { get; set; }
        int ImageWidth { get; set; }
        int ImageHeight { get; set; }
        int GridColumns { get; set; }
        int GridRows { get; set; }
        ICommand SeekBarCommand { get; }
        ICommand ExitFullscreenCommand { get; }
        ICommand StopPlaybackDownloadCommand { get; }

        /// <summary>
        /// The bool result is available only after the returned task completes.
        /// </summary>
        Task<bool> GetSmartSearchFrames();
        void InitializeRecording();

        void FilterRecordings(List<RecordFileType> recordingTypes);

        void ApplyNewSearchParameters(Channel channel);

        Task CameraPlaySelectedItem(ITimelineDataItem item);

        void InitializeRecordingOnHandleReady();

        Task SetTimelineFromRecordingList();

        /// <summary>
        /// T has no constraint, so the compiler accepts a List of any element type and checks
        /// nothing about the elements.
        /// </summary>
        void SetTimelineFromMotionList<T>(List<T> motionInfoList);

        void StepByStep();
        void StepByStepBack();
        void SetVolume(int volume);
        void Pause();
        void Resume(DateTime? timeToSync = null);
        
        /// <summary>
        /// Unlike the playback interface's Stop, this one takes only keepTime, and a call here that
        /// omits it passes false.
        /// </summary>
        Task Stop(bool keepTime = false);

        Task Seek(DateTime Time);

        Task<bool> SetGridInfoByFrame();

        /// <summary>
        /// Returns a plain bool at once, unlike SetGridInfoByFrame, which has to be awaited.
        /// </summary>
        bool DrawMotionGrid();

        void DeleteSnapshot();

        bool UpdateTimelineWithSelection();

        void ClearSearchContent();

        void ClearMotionDetectionLists();

        void UpdateRecordListContentAsync();

        void Reverse();

        event EventHandler VideoDownloadFinished;

        /// <summary>
        /// Both parameters are optional: a call through this interface with no arguments passes a
        /// null time and shouldStartTimer true.
        /// </summary>
        Task PlayCurrentItem(DateTime? time = null, bool shouldStartTimer = true);
    }
}
