/*
 * Handles three camera-display commands: taking a triple photo while the display is idle, closing
 * the channel, and loading one date's record files onto the timeline. Closing asks for
 * confirmation first when it would end the only open stream of an active recording. Timeline
 * loading runs in two passes. The first query fills TimeLineDataItems; then every gap between
 * those items, plus the stretch before the first and after the last, is queried again with both
 * stream types and the results are appended. After that, playback starts and another query records
 * whether the other stream type has records.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using ValvoTec.Core;
using ValvoTec.Core.Utils;
using ValvoTec.Core.Enums;
using ValvoTec.Core.ViewModel.Visualization;
using ValvoTec.Model;
using ValvoTec.Model.Alarms;
using ValvoTec.Model.Devices;
using Task = System.Threading.Tasks.Task;


namespace ValvoTec.ViewModel.Visualization
{
    public partial class CameraDisplayViewModel : CameraBaseViewModel, ICameraDisplayViewModel
    {
        /// <summary>
        /// Runs only when a channel is set and the display is Standby, and only while no capture is
        /// running; otherwise it shows a warning and returns. The photo result is handed to
        /// CameraSaveUCViewModel through messageSelector.Invoke.
        /// </summary>
        private async Task NextTriplePhotoAction(object v)
        {
            if (Channel == null ||
                DisplayStatus != DisplayStatus.Standby)
            {
                messageSelector.ShowWarningMessageModal("ValvoTec.View:Messge_TriplePhotoNotStandby",
                    "ValvoTec.View:Caption_TriplePhotoNotStandby");
                return;
            }

            // isPhotoing is set before the await below, so a second press during a capture lands
            // here and gets a warning instead of starting a parallel capture.
            if (isPhotoing)
            {
                messageSelector.ShowWarningMessageModal("ValvoTec.View:Message_NextTriplePhotoAction_Exist",
                    "ValvoTec.View:Caption_NextTriplePhotoAction_Exist");
                return;
            }

            // A null task means the capture could not start; the else branch shows an error
            // instead of awaiting.
            var task = CameraManager.CreateTriplePhotos(CurrentTime, Channel, true);

            if (task != null)
            {
                // The flag is cleared in finally, so a faulted capture or a throwing Invoke still
                // allows the next capture, while the exception still reaches the caller.
                isPhotoing = true;
                try
                {
                    var photoResult = await task;
                    messageSelector.Invoke(() => CameraSaveUCViewModel.TriplePhoto(photoResult), DispatcherPriority.Normal);
                }
                finally
                {
                    isPhotoing = false;
                }
            }
            else
            {
                messageSelector.ShowWarningMessageModal("ValvoTec.View:Messge_TriplePhotoError",
                    "ValvoTec.View:Caption_TriplePhotoError");
            }
        }

        /// <summary>
        /// With recording on and at most one open stream for this channel and stream type, closing
        /// would stop the recording. The user is asked through closeWhileRecordingHandler and
        /// nothing is closed here. Otherwise the parent is told first and the channel is then
        /// closed.
        /// </summary>
        private async Task TurnOffRecorderAction(object obj)
        {
            if (IsRecorderOn && CameraManager.CountStreamsOpen(Channel, StreamType) <= 1)
            {
                messageSelector.ShowConfirmationModal("ValvoTec.View:Message_TurnOffRecordVideo",
                    "ValvoTec.View:Caption_TurnOffRecordVideo", closeWhileRecordingHandler);
                return;
            }

            // The null-conditional lets a display with no Parent still close its own channel.
            Parent?.CloseChannel(this);

            await CloseChannel(false);
        }

        /// <summary>
        /// Has no await, so the returned Task completes as soon as the first query is started; all
        /// later work runs in the ContinueWith chain. With keepCurrentTime the existing timeline
        /// items are kept and relabeled, and playback resumes at CurrentTime instead of
        /// TimelineStartDate.
        /// </summary>
        private async Task GetRecordFileOnDate(StreamType streamType, bool keepCurrentTime = false)
        {
            // One token source is shared by the first query, every gap query and the
            // stream-availability checks below.
            CancellationTokenSource cancelTokenSource = new CancellationTokenSource();
            // Picture-only mode narrows the query to pictures. Otherwise the four filter toggles
            // pick the types, and the same list is reused for the gap queries.
            List<RecordFileType> recordFileTypes = IsOnlyPictureOn
                ? new List<RecordFileType> {RecordFileType.Picture}
                : CommonUtils.GetSelectedValues(IsNormalRecordFileFilterOn, IsMotionRecordFileFilterOn,
                    IsAlarmRecordFileFilterOn, IsPictureFileFilterOn);

            // First pass: the RecordFile model over the whole timeline span, limited to the
            // requested stream type.
            CameraManager.GetRecordFileList(Channel, TimelineStartDate, TimelineEndDate, recordFileTypes,
                cancelTokenSource.Token, model: TimelineType.RecordFile, streamType: streamType)
                .ContinueWith(task =>
                {
                    // Set from the first timeline item. It decides which other stream type is
                    // checked for records at the end.
                    StreamType? autoChangeStreamType = null;

                    // Only the keep-current-time path resets to Standby here; a fresh load gets
                    // Standby from the gap-query continuations.
                    if (keepCurrentTime) DisplayStatus = DisplayStatus.Standby;

                    if (task.Status == TaskStatus.RanToCompletion)
                    {
                        messageSelector.Invoke(() =>
                        {
                            // A null result leaves RecordFiles and TimeLineDataItems as they were.
                            if (task.Result != null)
                            {
                                // A fresh load replaces RecordFiles and rebuilds TimeLineDataItems
                                // with one item per file, copying times, channel name, type and
                                // video, and casting the stream type.
                                if (!keepCurrentTime)
                                {
                                    RecordFiles = task.Result.ToList();
                                    TimeLineDataItems.Clear();

                                    foreach (var item in task.Result)
                                    {
                                        var timelineItem = new TimelineDataType();
                                        timelineItem.StartTime = item.StartDate;
                                        timelineItem.EndTime = item.EndDate;
                                        timelineItem.Name = item.ChannelName;
                                        timelineItem.RecordFileType = item.RecordFileType;
                                        timelineItem.Video = item.Video;
                                        timelineItem.StreamType = (StreamType) item.StreamType;
                                        TimeLineDataItems.Add(timelineItem);
                                    }
                                }
                                else
                                {
                                    // The files are not re-read into the timeline; each existing
                                    // item is just relabeled with the requested stream type.
                                    foreach (var time in TimeLineDataItems)
                                    {
                                        time.StreamType = streamType;
                                    }
                                }


                                // Only the first item is inspected. It marks Main or Sub as
                                // available, and any type other than Main counts as Sub for
                                // autoChangeStreamType.
                                if (TimeLineDataItems.Count() > 0)
                                {
                                    if (TimeLineDataItems.FirstOrDefault().StreamType == StreamType.Main)
                                    {
                                        isMainStreamAvailable = true;
                                    }

                                    if (TimeLineDataItems.FirstOrDefault().StreamType == StreamType.Sub)
                                    {
                                        isAuxStreamAvailable = true;
                                    }

                                    autoChangeStreamType =
                                        TimeLineDataItems.FirstOrDefault().StreamType == StreamType.Main
                                            ? StreamType.Main
                                            : StreamType.Sub;
                                }
                            }
                        }, DispatcherPriority.Normal);
                    }

                    // A faulted first pass sets Offline, logs, and returns, so no gap queries,
                    // playback or availability checks run.
                    if (task.Exception != null && task.IsFaulted)
                    {
                        DisplayStatus = DisplayStatus.Offline;
                        LoggerExtension.HandleAggregateException(logger, task.Exception,
                            "ValvoTec.ViewModel:Message_CameraDisplay_GetRecordFileOnDate_DisplayStatus");

                        return;
                    }

                    // Builds the gaps to query in the second pass. Example: a day 00:00–24:00 with
                    // files 01:00–02:00, 02:00:00.5–03:00 and 05:00–06:00 gives the gaps
                    // 00:00–01:00, 03:00–05:00 and 06:00–24:00. The half second between the first
                    // two files is dropped because it is not over one second.
                    var timeLineItems = new List<TimelineDataType>();
                    var ListOriginalTimelineDataItems = TimeLineDataItems.OrderBy(i => i.StartTime).ToList();
                    var timeLineDataItem = ListOriginalTimelineDataItems.FirstOrDefault();
                    //add one empty TimelineDataType firstly
                    if (timeLineDataItem != null && timeLineDataItem.StartTime != null)
                    {
                        // Measured from the item with the earliest start, since the list is sorted
                        // by StartTime.
                        var tsFirst = timeLineDataItem.StartTime.Value - TimelineStartDate;
                        if (tsFirst > TimeSpan.FromSeconds(1))
                        {
                            var timeLineEmptyItem = new TimelineDataType()
                            {
                                StartTime = TimelineStartDate,
                                EndTime = timeLineDataItem.StartTime
                            };
                            timeLineItems.Add(timeLineEmptyItem);
                        }
                    }

                    //add TimelineDataType On the basis of the original sort order
                    for (int i = 0; i < ListOriginalTimelineDataItems.Count - 1; i++)
                    {
                        if (ListOriginalTimelineDataItems[i].StartTime == null ||
                            ListOriginalTimelineDataItems[i + 1].StartTime == null) continue;
                        var firstTimelineDateTime = ListOriginalTimelineDataItems[i].EndTime.Value;
                        var secondTimelineDateTime = ListOriginalTimelineDataItems[i + 1].StartTime.Value;

                        // Overlapping files give a negative span, so they are skipped just like
                        // files that touch.
                        var ts = secondTimelineDateTime - firstTimelineDateTime;
                        if (ts <= TimeSpan.FromSeconds(1))
                            continue;

                        var timeLineItem = new TimelineDataType()
                        {
                            StartTime = firstTimelineDateTime,
                            EndTime = secondTimelineDateTime
                        };
                        timeLineItems.Add(timeLineItem);
                    }

                    //add one empty TimelineDataType lastly
                    timeLineDataItem = ListOriginalTimelineDataItems.LastOrDefault();
                    // Uses the item with the latest start, and measures from its EndTime to
                    // TimelineEndDate.
                    if (timeLineDataItem != null && timeLineDataItem.StartTime != null)
                    {
                        var tsLast = TimelineEndDate - timeLineDataItem.EndTime.Value;
                        if (tsLast > TimeSpan.FromSeconds(1))
                        {
                            var timeLineEmptyItem = new TimelineDataType()
                            {
                                StartTime = timeLineDataItem.EndTime,
                                EndTime = TimelineEndDate
                            };
                            timeLineItems.Add(timeLineEmptyItem);
                        }
                    }

                    //no records this day all the time
                    if (TimeLineDataItems.Count == 0)
                    {
                        // An empty timeline becomes one gap covering the whole span, so the second
                        // pass queries the entire range.
                        var timeLineEmptyItem = new TimelineDataType()
                        {
                            StartTime = TimelineStartDate,
                            EndTime = TimelineEndDate,
                        };
                        timeLineItems.Add(timeLineEmptyItem);
                    }

                    // Each gap is queried with the Object model and both stream types. The results
                    // are appended to RecordFiles and TimeLineDataItems rather than replacing
                    // them.
                    if (timeLineItems.Count > 0)
                    {
                        List<Task> taskList = new List<Task>();

                        foreach (var item in timeLineItems)
                        {
                            // Task.Run with a task-returning lambda yields a proxy that finishes
                            // when the ContinueWith task finishes. WhenAll below therefore waits
                            // until every continuation body has run.
                            taskList.Add(Task.Run(() =>
                                CameraManager.GetRecordFileList(Channel, item.StartTime.Value, item.EndTime.Value,
                                        recordFileTypes,
                                        cancelTokenSource.Token, model: TimelineType.Object,
                                        streamType: StreamType.Both)
                                    .ContinueWith(task2 =>
                                    {
                                        // Every gap continuation sets Standby, even for a faulted
                                        // query; the fault check below then switches to Offline.
                                        DisplayStatus = DisplayStatus.Standby;

                                        if (task2.Status == TaskStatus.RanToCompletion)
                                        {
                                            messageSelector.Invoke(() =>
                                            {
                                                if (task2.Result != null)
                                                {
                                                    RecordFiles.AddRange(task2.Result.ToList());

                                                    foreach (var recordFile in task2.Result)
                                                    {
                                                        var timelineItem = new TimelineDataType();
                                                        timelineItem.StartTime = recordFile.StartDate;
                                                        timelineItem.EndTime = recordFile.EndDate;
                                                        timelineItem.Name = recordFile.ChannelName;
                                                        timelineItem.RecordFileType = recordFile.RecordFileType;
                                                        timelineItem.Video = recordFile.Video;
                                                        timelineItem.StreamType = (StreamType) recordFile.StreamType;
                                                        TimeLineDataItems.Add(timelineItem);


                                                        // Unlike the first pass, every appended item updates
                                                        // the availability flags, so one Main and one Sub
                                                        // file set both flags.
                                                        if (timelineItem.StreamType == StreamType.Main)
                                                        {
                                                            isMainStreamAvailable = true;
                                                        }

                                                        if (timelineItem.StreamType == StreamType.Sub)
                                                        {
                                                            isAuxStreamAvailable = true;
                                                        }
                                                    }
                                                }
                                            }, DispatcherPriority.Normal);
                                        }

                                        // A faulted gap query is logged here and does not fault
                                        // its continuation, so other gaps still load.
                                        if (task2.Exception != null && task2.IsFaulted)
                                        {
                                            DisplayStatus = DisplayStatus.Offline;
                                            LoggerExtension.HandleAggregateException(logger,
                                                task2.Exception,
                                                "ValvoTec.ViewModel:Message_CameraDisplay_GetRecordFileOnDate_DisplayStatus");
                                        }
                                    })));
                        }

                        // After all gaps: an empty timeline hides the timeline component and shows
                        // a no-records message. A faulted WhenAll, which only comes from a
                        // continuation body throwing, hides it and shows an error. Otherwise the
                        // first item is selected and playback starts.
                        Task.WhenAll(taskList).ContinueWith(t =>
                        {
                            if (TimeLineDataItems.Count == 0)
                            {
                                DrawTimelineComponent(false);
                                messageSelector.ShowMessageModal(
                                    "ValvoTec.View:Message_CameraDisplay_GetRecordFileOnDate_TaskList_Count_EqualTo_0",
                                    "ValvoTec.View:Message_CameraDisplay_GetRecordFileOnDate_TaskList_Caption_0");
                            }
                            else if (t.IsFaulted)
                            {
                                DrawTimelineComponent(false);
                                messageSelector.ShowMessageModal(
                                    "ValvoTec.View:Message_CameraDisplay_GetRecordFileOnDate_TaskList_IsFault",
                                    "ValvoTec.View:Message_CameraDisplay_GetRecordFileOnDate_TaskList_Message_1");
                            }
                            else
                            {
                                CurrentTimelineItem = TimeLineDataItems.FirstOrDefault();
                                PlayTimelineFrom(keepCurrentTime ? CurrentTime : TimelineStartDate,
                                    isChangeDate: true);
                            }
                        });
                    }
                    else if (TimeLineDataItems.Count == 0)
                    {
                        DrawTimelineComponent(false);
                        messageSelector.ShowMessageModal(
                            "ValvoTec.View:Message_CameraDisplay_GetRecordFileOnDate_TaskList_Count_EqualTo_0",
                            "ValvoTec.View:Message_CameraDisplay_GetRecordFileOnDate_TaskList_Caption_0");
                    }
                    else
                    {
                        if (TimeLineDataItems.Count == 0)
                        {
                            DrawTimelineComponent(false);
                            messageSelector.ShowMessageModal(
                                "ValvoTec.View:Message_CameraDisplay_GetRecordFileOnDate_TaskList_Count_EqualTo_0",
                                "ValvoTec.View:Message_CameraDisplay_GetRecordFileOnDate_TaskList_Caption_0");
                        }

                        // Reached when the first pass left no gap over one second. Playback starts
                        // at once, without a second pass.
                        CurrentTimelineItem = TimeLineDataItems.FirstOrDefault();
                        if (keepCurrentTime)
                            PlayTimelineFrom(CurrentTime, isChangeDate: true, isOnlySeekAction: false);
                        else
                            PlayTimelineFrom(TimelineStartDate, isChangeDate: true,
                                isOnlySeekAction: false);
                    }

                    // Checks whichever stream type the first pass did not report. After a Main
                    // first item it asks whether Sub has records in the span; in every other case
                    // it asks about Main. Each result is written on the UI dispatcher, to
                    // isAuxStreamAvailable or IsMainStreamAvailable, and a failed or cancelled
                    // check leaves the flags unchanged.
                    if (autoChangeStreamType != null && autoChangeStreamType == StreamType.Main)
                    {
                        CameraManager.DateSpanHasRecords(Channel, TimelineStartDate, TimelineEndDate,
                            cancelTokenSource.Token, model: StreamType.Sub).ContinueWith(t =>
                        {
                            if (t.Status == TaskStatus.RanToCompletion)
                            {
                                messageSelector.Invoke(() => { isAuxStreamAvailable = t.Result; },
                                    DispatcherPriority.Normal);
                            }
                        });
                    }
                    else
                    {
                        CameraManager.DateSpanHasRecords(Channel, TimelineStartDate, TimelineEndDate,
                            cancelTokenSource.Token, model: StreamType.Main).ContinueWith(t =>
                        {
                            if (t.Status == TaskStatus.RanToCompletion)
                            {
                                messageSelector.Invoke(() => { IsMainStreamAvailable = t.Result; },
                                    DispatcherPriority.Normal);
                            }
                        });
                    }
                });
        }
    }
}
