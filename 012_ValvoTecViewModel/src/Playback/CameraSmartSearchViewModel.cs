/*
 * Runs the smart search of one channel on top of its playback. The device's motion frames for the
 * query span are fetched, sorted and merged into timeline spans, which can be limited to the cells
 * chosen on the picture. A face search by picture can fill the timeline instead.
 * GetSmartSearchFrames fills MotionFrameInfoList and the recording files,
 * SetTimelineFromMotionList turns frames into spans, and UpdateTimelineWithSelection reruns that
 * after the chosen cells change. SetTimelineFromRecordingList has to run first so that
 * ClearSearchContent and FilterRecordings have the plain recordings to go back to.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ValvoTec.Core.Service;
using ValvoTec.Core.ViewModel;
using ValvoTec.Model;
using ValvoTec.Model.Devices;
using DrawingImage = System.Drawing.Image;

namespace ValvoTec.ViewModel.Playback
{
    /// <summary>
    /// The channel of the smart search: the motion frames the device reports in the recordings of the
    /// span, the spans of those whose motion falls in the chosen cells of the picture, and the
    /// playback of them (the playback of CameraPlaybackViewModel).
    /// </summary>
    public class CameraSmartSearchViewModel : CameraPlaybackViewModel, ICameraSmartSearchViewModel
    {
        /// <summary>Frames closer than this belong to the same span.</summary>
        private static readonly TimeSpan SpanGap = TimeSpan.FromSeconds(10);
        /// <summary>
        /// Replaced at every motion search; cancelling it drops the device call of the former
        /// search, and OnClosed cancels the last one.
        /// </summary>
        private CancellationTokenSource _search = new CancellationTokenSource();
        private DrawingImage _snapshot;

        /// <summary>
        /// Every list starts empty, so the searches and filters never meet a null list before the
        /// first search.
        /// </summary>
        public CameraSmartSearchViewModel(IDeviceService deviceService) : base(deviceService)
        {
            FaceTimelineDataItems = new List<ITimelineDataItem>();
            MotionTimelineDataItems = new List<ITimelineDataItem>();
            MotionFrameInfoList = new List<MotionDetectionInformation>();
            SmartBaseTimelineDataItemsList = new List<ITimelineDataItem>();
            FilteredTimelineDataItemsList = new List<ITimelineDataItem>();
            SmartRecordingFiles = new List<RecordFile>();
            SmartBaseRecordingsList = new List<RecordFile>();
            SelectedAreas = new List<bool>();
        }

        ISmartSearchRegularViewModel ICameraSmartSearchViewModel.Parent { get; set; }

        public List<ITimelineDataItem> FaceTimelineDataItems { get; set; }
        public List<ITimelineDataItem> MotionTimelineDataItems { get; set; }
        public List<MotionDetectionInformation> MotionFrameInfoList { get; set; }
        public List<ITimelineDataItem> SmartBaseTimelineDataItemsList { get; set; }
        public List<ITimelineDataItem> FilteredTimelineDataItemsList { get; set; }
        public List<RecordFile> SmartRecordingFiles { get; set; }
        public List<RecordFile> SmartBaseRecordingsList { get; set; }

        /// <summary>
        /// Raises a change on every set, including the null that DeleteSnapshot sets.
        /// </summary>
        public DrawingImage Snapshot
        {
            get => _snapshot;
            set { _snapshot = value; OnPropertyChanged(); }
        }

        public int ImageWidth { get; set; } = 704;
        public int ImageHeight { get; set; } = 576;
        /// <summary>
        /// The selection grid InSelection scales motion cells into; SetGridInfoByFrame replaces
        /// these defaults with the device's own grid, and SelectedAreas is read against whichever
        /// grid is current.
        /// </summary>
        public int GridColumns { get; set; } = 22;
        public int GridRows { get; set; } = 18;

        /// <summary>The cells of the picture chosen (GridColumns by GridRows, row by row); none chosen is the whole picture.</summary>
        public List<bool> SelectedAreas { get; set; }

        #region Search
        /// <summary>Asks the device for the motion frames of the span's recordings; true when it reports any.</summary>
        public async Task<bool> GetSmartSearchFrames()
        {
            // The former search's token is cancelled before a new one is made, so only this call's
            // token reaches the device.
            _search.Cancel();
            _search = new CancellationTokenSource();
            ClearMotionDetectionLists();
            // A null reply is taken as no frames at all.
            var frames = await _deviceService.GetSmartSearchFrames(Channel, QueryStartDate, QueryEndDate, _search.Token) ?? new List<MotionDetectionInformation>();
            // Frames marked IsRecordFileOnly are kept out of the motion list, but their recordings
            // still count on the next line.
            MotionFrameInfoList = frames.Where(f => !f.IsRecordFileOnly).OrderBy(f => f.EventTime).ToList();
            // Recordings are deduplicated by start date, keeping the first one met; frames without
            // a file add none.
            SmartRecordingFiles = frames.Select(f => f.RecordFile).Where(f => f != null).GroupBy(f => f.StartDate).Select(g => g.First()).ToList();
            // A separate copy, so later changes to the base list leave SmartRecordingFiles as it
            // is.
            SmartBaseRecordingsList = SmartRecordingFiles.ToList();
            SetTimelineFromMotionList(MotionFrameInfoList);
            // True when the device reported any motion, even if none of it falls in the chosen
            // cells.
            return MotionFrameInfoList.Count > 0;
        }

        /// <summary>Asks the device for the faces like the picture's in the span, at the similarity (0-100); true when it finds any.</summary>
        public async Task<bool> GetFaceSearchFrames(byte[] picture, int similarity)
        {
            // The motion results are cleared, so UpdateTimelineWithSelection has no frames to
            // rebuild from until a motion search runs again.
            ClearMotionDetectionLists();
            var faces = await _deviceService.SearchFaceByPicture(Channel, QueryStartDate, QueryEndDate, similarity, picture) ?? new List<Model.FaceRecognition.FaceRecognitionCandidateInfo>();
            // Each face becomes a one-second item at its time, in time order;
            // FilteredTimelineDataItemsList then shares this same list instance.
            FaceTimelineDataItems = faces.OrderBy(f => f.Time).Select(f => (ITimelineDataItem)new TimelineDataType { StartTime = f.Time, EndTime = f.Time.AddSeconds(1), Name = ChannelName, RecordFileType = RecordFileType.SmartSearch }).ToList();
            FilteredTimelineDataItemsList = FaceTimelineDataItems;
            TimeLineDataItems.Clear();
            foreach (var item in FaceTimelineDataItems)
                TimeLineDataItems.Add(item);
            return FaceTimelineDataItems.Count > 0;
        }

        /// <summary>The spans of the frames whose motion touches a chosen cell.</summary>
        public void SetTimelineFromMotionList<T>(List<T> motionInfoList)
        {
            // Items that are not MotionDetectionInformation are dropped, and so are frames outside
            // the chosen cells.
            var frames = motionInfoList.OfType<MotionDetectionInformation>().Where(InSelection).OrderBy(f => f.EventTime).ToList();
            var spans = new List<ITimelineDataItem>();
            TimelineDataType span = null;
            foreach (var frame in frames)
            {
                // A frame joins the open span while its gap from the span's end is at most
                // SpanGap. Example: frames at 0 s, 5 s and 20 s give 0–1 s, extended to 0–6 s (gap
                // 4 s), then a new span 20–21 s (gap 14 s).
                if (span != null && frame.EventTime - span.EndTime.Value <= SpanGap)
                {
                    span.EndTime = frame.EventTime.AddSeconds(1);
                    continue;
                }
                // A span's video is the recording of its first frame; later frames merged into it
                // never change it.
                span = new TimelineDataType { StartTime = frame.EventTime, EndTime = frame.EventTime.AddSeconds(1), Name = ChannelName, RecordFileType = RecordFileType.SmartSearch, Video = frame.RecordFile?.Video };
                spans.Add(span);
            }
            // Both lists hold the same instance.
            MotionTimelineDataItems = spans;
            FilteredTimelineDataItemsList = spans;
            TimeLineDataItems.Clear();
            foreach (var item in spans)
                TimeLineDataItems.Add(item);
            // TimeLineDataItems is refilled in place, and the change of the property is raised as
            // well.
            OnPropertyChanged(nameof(TimeLineDataItems));
        }

        /// <summary>
        /// A frame is in the selection when one of its motion cells, scaled to the selection grid, is
        /// chosen; with nothing chosen every frame is.
        /// </summary>
        private bool InSelection(MotionDetectionInformation frame)
        {
            // With no cell chosen every frame passes, even one without grid data.
            if (!SelectedAreas.Any(a => a)) return true;
            if (frame.GridPosition == null) return false;
            int rows = frame.GridPosition.Length;
            for (int r = 0; r < rows; r++)
            {
                int columns = frame.GridPosition[r].Length;
                for (int c = 0; c < columns; c++)
                {
                    if (frame.GridPosition[r][c] == 0) continue;
                    // Each motion cell is scaled into the selection grid with integer division,
                    // left to right. Example: a frame grid of 9 rows by 11 columns into the
                    // default 18 by 22: row 4, column 5 gives 4*18/9=8, 8*22=176, plus 5*22/11=10,
                    // so index 186 (row 8, column 10).
                    int index = r * GridRows / rows * GridColumns + c * GridColumns / columns;
                    // Indexes past the end of SelectedAreas count as not chosen.
                    if (index < SelectedAreas.Count && SelectedAreas[index]) return true;
                }
            }
            return false;
        }

        /// <summary>Filters the frames again with the chosen cells; true when a span is left.</summary>
        public bool UpdateTimelineWithSelection()
        {
            SetTimelineFromMotionList(MotionFrameInfoList);
            return TimeLineDataItems.Count > 0;
        }

        /// <summary>The timeline of the channel's recordings, before any motion is searched.</summary>
        public async Task SetTimelineFromRecordingList()
        {
            // Searches every type with no cancellation, then keeps copies as the base that
            // FilterRecordings and ClearSearchContent go back to.
            await Search(CameraPlaybackViewModel.AllTypes, CancellationToken.None);
            SmartBaseRecordingsList = RecordFiles.ToList();
            SmartBaseTimelineDataItemsList = TimeLineDataItems.ToList();
        }

        /// <summary>
        /// Filters the base recordings kept by SetTimelineFromRecordingList, not the motion
        /// results.
        /// </summary>
        public void FilterRecordings(List<RecordFileType> recordingTypes)
        {
            FilterRecordings(Channel, SmartBaseRecordingsList, SmartBaseTimelineDataItemsList, recordingTypes);
        }

        /// <summary>
        /// Stops playback, empties the recordings for the given channel and puts the base timeline
        /// back; the base lists themselves are kept.
        /// </summary>
        public void ApplyNewSearchParameters(Channel channel)
        {
            _ = Stop();
            FilterRecordings(channel, new List<RecordFile>(), null, RecordFileTypes);
            ClearSearchContent();
        }

        /// <summary>
        /// Drops the motion results and shows the base recording timeline again.
        /// </summary>
        public void ClearSearchContent()
        {
            ClearMotionDetectionLists();
            TimeLineDataItems.Clear();
            foreach (var item in SmartBaseTimelineDataItemsList)
                TimeLineDataItems.Add(item);
        }

        public void ClearMotionDetectionLists()
        {
            MotionFrameInfoList = new List<MotionDetectionInformation>();
            MotionTimelineDataItems = new List<ITimelineDataItem>();
            FilteredTimelineDataItemsList = new List<ITimelineDataItem>();
        }

        public void UpdateRecordListContentAsync() => UpdateTimelineWithSelection();

        /// <summary>The grid of the device's motion frames, taken from the first frame found.</summary>
        public Task<bool> SetGridInfoByFrame()
        {
            // The first frame with a positive grid decides; frames with a zero grid are skipped.
            // The result is always an already completed task.
            var frame = MotionFrameInfoList.FirstOrDefault(f => f.GridRows > 0 && f.GridColumns > 0);
            if (frame == null) return Task.FromResult(false);
            GridRows = frame.GridRows;
            GridColumns = frame.GridColumns;
            return Task.FromResult(true);
        }

        /// <summary>
        /// True once any cell is chosen.
        /// </summary>
        public bool DrawMotionGrid() => SelectedAreas.Any(a => a);

        public void DeleteSnapshot() => Snapshot = null;
        #endregion

        #region Playback
        public void InitializeRecording()
        {
            // Moves to the start of the first span; with an empty timeline the current time is
            // left as it is.
            if (TimeLineDataItems.Count > 0)
                CurrentTime = TimeLineDataItems[0].StartTime.Value;
        }

        public void InitializeRecordingOnHandleReady() => InitializeRecording();

        public Task CameraPlaySelectedItem(ITimelineDataItem item)
        {
            CurrentTimelineItem = item;
            return PlayCurrentItem(item?.StartTime);
        }

        public async Task PlayCurrentItem(DateTime? time = null, bool shouldStartTimer = true)
        {
            // Start time: the given one, else the current item's start, else the current time.
            var start = time ?? CurrentTimelineItem?.StartTime ?? CurrentTime;
            // With no recordings loaded, the base list is used, or the smart search's own files
            // when there is no base.
            if (RecordFiles.Count == 0)
                await FilterRecordings(Channel, SmartBaseRecordingsList.Count > 0 ? SmartBaseRecordingsList : SmartRecordingFiles, null, RecordFileTypes);
            await await StartPlayback(start, Speed);
        }

        /// <summary>
        /// Flips the direction kept by the base playback.
        /// </summary>
        public void Reverse() => SetPlayBackDirection(!IsPlayingBackwards);

        Task ICameraSmartSearchViewModel.Stop(bool keepTime) => Stop(keepTime);

        Task ICameraSmartSearchViewModel.Seek(DateTime Time) => Seek(Time);
        #endregion

        public override void OnClosed()
        {
            // Cancels an outstanding smart search before the base closes the playback.
            _search.Cancel();
            base.OnClosed();
        }
    }
}
