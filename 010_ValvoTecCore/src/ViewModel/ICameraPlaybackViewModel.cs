/*
 * Declares what a playback camera exposes to its parent IPlaybackViewModel and its views: query
 * and timeline date ranges, play, stop, skip and reverse state, speed, volume, download progress
 * and recording lists, and commands. State is read and written through properties. Playback is
 * driven by Pause, Resume, Stop, Seek, StartPlayback and the step methods. The end of a download
 * is reported through the VideoDownloadFinished event. Timer is aliased to System.Timers.Timer
 * because System.Threading, also imported, defines a Timer too, so the bare name would be
 * ambiguous.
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
using Microsoft.Win32;
using System.Threading;
using Timer = System.Timers.Timer;

namespace ValvoTec.Core.ViewModel
{
    public interface ICameraPlaybackViewModel : ICameraBaseViewModel
    {
        DateTime QueryStartDate { get; set; }
        DateTime TimelineStartDate { get; }
        DateTime QueryEndDate { get; set; }
        DateTime TimelineEndDate { get; }
        DateTime CurrentTime { get; set; }
        bool IsPlaying { get; set; }
        bool IsStopped { get; set; }
        bool IsSkipping { get; set; }
        string DeviceName { get; set; }
        string ChannelName { get; set; }
        Channel Channel { get; }
        StreamType StreamType { get; }
        IPlaybackViewModel Parent { get; set; }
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
        bool IsPlayingBackwards { get; set; }
        ObservableCollection<ITimelineDataItem> TimeLineDataItems { get; set; }
        List<ITimelineDataItem> FoundTimelineDataItemsList { get; set; }
        TimeLineViewLevel TimeLineViewLevel { get; set; }
        List<RecordFileType> RecordFileTypes { get; set; }
        List<RecordFile> RecordFiles { get; set; }
        List<RecordFile> FoundRecordingsList { get; set; }
        TimelineType TimelineType { get; set; }
        /// <summary>
        /// Settable TaskCompletionSource, so another object can swap it out or complete it with a
        /// bool, which releases anything awaiting its Task.
        /// </summary>
        TaskCompletionSource<bool> PromiseTask { get; set; }

        /// <summary>
        /// The channel, record files, timeline items and record types are all passed in as
        /// arguments, so the filter does not read them from this object's properties.
        /// </summary>
        Task FilterRecordings(Channel channel, List<RecordFile> recordFiles, List<ITimelineDataItem> timelineDataItems,
            List<RecordFileType> recordFileTypes);

        ICommand SeekBarCommand { get; }
        ICommand ExitFullscreenCommand { get; }
        ICommand StopPlaybackDownloadCommand { get; }
        void StepByStep();
        void StepByStepBack();
        void SetVolume(int volume);
        void Pause();
        void Resume(DateTime? timeToSync = null);
        /// <summary>
        /// Defaults on an interface method are compiled into each call made through the interface,
        /// so Stop() here passes false, false, whatever defaults the implementing class declares.
        /// </summary>
        Task Stop(bool keepTime = false, bool mustOnlyStop = false);

        /// <summary>
        /// A call through this interface that omits testCorrectPlaybackTime passes true.
        /// </summary>
        Task Seek(DateTime Time, bool testCorrectPlaybackTime = true);

        void SetPlayBackDirection(bool playingBackwards);
        event EventHandler VideoDownloadFinished;
        string CurrentTimePC { get; set; }

        /// <summary>
        /// The optional settings are nullable, so a caller can leave each one unset, which is
        /// distinct from every enum value. The CancellationToken lets the caller cancel a channel
        /// change that is still in progress.
        /// </summary>
        Task CancellableChangeChannel(Channel channel, CancellationToken token, StreamType? streamType = null, AspectRatio? aspectRatio = null, bool setAutomaticStream = true, 
            bool forceRestart = false, FisheyeType? fisheyeType = null, FisheyeVisualization? fisheyeVisualization = null, bool isFinishedLoading = false, bool isPlaylist = false);

        /// <summary>
        /// The result is a task of a task. Awaiting once yields only the inner Task, and a second
        /// await (or Unwrap) is needed to wait for the work it represents.
        /// </summary>
        Task<Task> StartPlayback(DateTime baseChannelTime, float speed);

        Task<bool> AddChannelToSynchronizationGroup();

        Task ResumePlaybackGroup();

        void UpdatePlaybackSpeed(bool repeatSetSpeed = false);
    }

}
