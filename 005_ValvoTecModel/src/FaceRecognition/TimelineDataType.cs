/*
 * Holds one playback timeline item's state: its name, optional start and end times, record file
 * type, stream type and whether its timeline view is expanded. Every setter raises a change
 * notification so bound views refresh. Whether the recording is local or kept on the device is
 * worked out from Video alone.
 */
using System;
using ValvoTec.Model.Devices;

// In ValvoTec.Model, not ValvoTec.Model.FaceRecognition: the playback view models that build these
// items import only ValvoTec.Model.
namespace ValvoTec.Model
{
    /// <summary>
    /// An item of the playback timeline.
    /// </summary>
    public class TimelineDataType : NotifyPropertyChanged, ITimelineDataItem
    {
        private Video _video;
        private string _name;
        private DateTime? _startTime;
        private DateTime? _endTime;
        private bool _timelineViewExpanded;
        private RecordFileType _recordFileType;
        private StreamType _streamType;

        /// <summary>
        /// The stored video when the recording was made by this computer; null for a recording kept
        /// on the device.
        /// </summary>
        public Video Video
        {
            get => _video;
            set
            {
                _video = value;
                // IsLocalRecord and IsExternalRecord have no setters and are computed from Video,
                // so bindings to them refresh only because they are raised here; any new property
                // derived from Video needs its name raised here as well.
                OnPropertyChanged();
                OnPropertyChanged(nameof(IsLocalRecord));
                OnPropertyChanged(nameof(IsExternalRecord));
            }
        }

        public string Name
        {
            get => _name;
            // Like every setter in this class, it notifies without comparing against the old
            // value, so assigning the same value still raises the event.
            set
            {
                _name = value;
                OnPropertyChanged();
            }
        }

        public DateTime? StartTime
        {
            get => _startTime;
            set
            {
                _startTime = value;
                OnPropertyChanged();
            }
        }

        public DateTime? EndTime
        {
            get => _endTime;
            set
            {
                _endTime = value;
                OnPropertyChanged();
            }
        }

        public bool TimelineViewExpanded
        {
            get => _timelineViewExpanded;
            set
            {
                _timelineViewExpanded = value;
                OnPropertyChanged();
            }
        }

        public RecordFileType RecordFileType
        {
            get => _recordFileType;
            set
            {
                _recordFileType = value;
                OnPropertyChanged();
            }
        }

        public StreamType StreamType
        {
            get => _streamType;
            set
            {
                _streamType = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// This and IsExternalRecord are always opposites, so exactly one of them is true for any
        /// item.
        /// </summary>
        public bool IsLocalRecord => Video != null;

        public bool IsExternalRecord => Video == null;
    }
}
