/*
 * A recording entry on a timeline: its Video, a name, nullable start and end times, record and
 * stream types, an expanded flag and read-only local and external flags.
 */
using ValvoTec.Model.Devices;
using System;

namespace ValvoTec.Model
{
    public interface ITimelineDataItem
    {
        Video Video { get; set; }
        string Name { get; set; }
        DateTime? StartTime { get; set; }
        DateTime? EndTime { get; set; }
        bool TimelineViewExpanded { get; set; }
        RecordFileType RecordFileType { get; set; }
        StreamType StreamType { get; set; }
        bool IsLocalRecord { get; }
        bool IsExternalRecord { get; }
    }
}
