/*
 * Holds the details of one record file (video, start and end times, channel name and number, size,
 * file type, stream type and file name) as settable properties. Each property reports its change
 * by name through OnPropertyChanged.
 */
using System;

namespace ValvoTec.Model
{
    public class RecordFile : NotifyPropertyChanged
    {
        #region -------- Fields ----------------
        private Devices.Video _video;
        private DateTime _startDate;
        private DateTime _endDate;
        private string _channelName;
        private uint _fileSize;
        private uint _channelNumber;
        private RecordFileType _recordFileType;
        private int _streamType;
        private string _fileName;
        #endregion

        #region -------- Properties ----------
        /// <summary>
        /// Every setter raises the notification even when the new value equals the old one. It
        /// passes a literal name, which must be updated by hand if the property is renamed.
        /// </summary>
        public Devices.Video Video { get { return _video; } set { _video = value; OnPropertyChanged("Video"); } }
        public DateTime StartDate { get { return _startDate; } set { _startDate = value; OnPropertyChanged("StartDate"); } }
        public DateTime EndDate { get { return _endDate; } set { _endDate = value; OnPropertyChanged("EndDate"); } }
        public string ChannelName { get { return _channelName; } set { _channelName = value; OnPropertyChanged("ChannelName"); } }
        /// <summary>
        /// FileSize and ChannelNumber are uint, so negative values cannot be stored and sizes are
        /// capped at uint.MaxValue.
        /// </summary>
        public uint FileSize { get { return _fileSize; } set { _fileSize = value; OnPropertyChanged("FileSize"); } }
        public uint ChannelNumber { get { return _channelNumber; } set { _channelNumber = value; OnPropertyChanged("ChannelNumber"); } }
        public RecordFileType RecordFileType { get { return _recordFileType; } set { _recordFileType = value; OnPropertyChanged("RecordFileType"); } }
        public int StreamType { get { return _streamType; } set { _streamType = value; OnPropertyChanged("StreamType"); } }
        public string FileName { get { return _fileName; } set { _fileName = value; OnPropertyChanged("FileName"); } }

        #endregion
    }
}
