/*
 * Describes a video clip: its name, time range, channel, file paths, size, frame size, type and
 * alarm type. It also holds the flags that track downloading, recording, exporting and converting.
 * Every setter except ChannelId raises PropertyChanged with the caller's property name, so bound
 * views refresh. Selection, progress sizes and the exporting, converting and cancelled flags are
 * not mapped and are left out of XML and JSON, so they exist only in memory. The other flags and
 * sizes are stored and serialized. Copy moves only four status flags from another instance.
 */
using Newtonsoft.Json;
using ValvoTec.Model.Alarms;
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

namespace ValvoTec.Model.Devices
{
    /// <summary>
    /// Implements INotifyPropertyChanged itself instead of using a shared base class.
    /// </summary>
    public class Video : INotifyPropertyChanged, IPersistenceModel
    {
        private string _name;
        private DateTime _startDateTime;
        private DateTime _endDateTime;
        private string _channelName;
        private long _id;
        private string _owner;
        private string _observations;
        private string _videoSrc;
        private string _photoSrc;
        private bool _isSelected;
        private long _fileTotalSize;
        private int _fileDownloadedSize;
        private int _convertedSize;
        private bool _isDownloading;
        private bool _isRecording;
        private bool _isDownloadComplete;
        private bool _isExporting;
        private int _width;
        private int _height;
        private DateTime _createdAt;
        private Channel _channel;
        private VideoType _type;
        private bool _isLocalMedia;
        private AlarmType? _alarmType;
        private bool _isConverting;
        private StreamType _streamType;
        private bool _isDownloadCancelled;

        /// <summary>
        /// Raised by OnPropertyChanged. It stays null until a listener subscribes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Database-generated key, left out of XML and JSON.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [XmlIgnore]
        [JsonIgnore]
        public long Id
        {
            get => _id;
            set
            {
                _id = value;
                OnPropertyChanged();
            }
        }

        public string Name
        {
            get => _name;
            set
            {
                _name = value;
                OnPropertyChanged();
            }
        }

        public DateTime StartDateTime
        {
            get => _startDateTime;
            set
            {
                _startDateTime = value;
                OnPropertyChanged();
            }
        }

        public DateTime EndDateTime
        {
            get => _endDateTime;
            set
            {
                _endDateTime = value;
                OnPropertyChanged();
            }
        }

        public string ChannelName
        {
            get => _channelName;
            set
            {
                _channelName = value;
                OnPropertyChanged();
            }
        }

        public string Owner
        {
            get => _owner;
            set
            {
                _owner = value;
                OnPropertyChanged();
            }
        }

        public string Observations
        {
            get => _observations;
            set
            {
                _observations = value;
                OnPropertyChanged();
            }
        }

        public string VideoSrc
        {
            get => _videoSrc;
            set
            {
                _videoSrc = value;
                OnPropertyChanged();
            }
        }

        public string PhotoSrc
        {
            get => _photoSrc;
            set
            {
                _photoSrc = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Selection state for the UI. It is not stored or serialized, so it is false after a load.
        /// </summary>
        [NotMapped]
        [XmlIgnore]
        [JsonIgnore]
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                _isSelected = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The total size is stored, but DownloadedSize and ConvertedSize below exist only in
        /// memory, so progress starts at 0 on every load.
        /// </summary>
        public long TotalSize
        {
            get => _fileTotalSize;
            set
            {
                _fileTotalSize = value;
                OnPropertyChanged();
            }
        }


        [NotMapped]
        [XmlIgnore]
        [JsonIgnore]
        public int DownloadedSize
        {
            get => _fileDownloadedSize;
            set
            {
                _fileDownloadedSize = value;
                OnPropertyChanged();
            }
        }

        [NotMapped]
        [XmlIgnore]
        [JsonIgnore]
        public int ConvertedSize
        {
            get => _convertedSize;
            set
            {
                _convertedSize = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// IsDownloading, IsDownloadComplete and IsRecording have no NotMapped or ignore
        /// attributes, so unlike IsExporting they are stored and serialized.
        /// </summary>
        public bool IsDownloading
        {
            get => _isDownloading;
            set
            {
                _isDownloading = value;
                OnPropertyChanged();
            }
        }

        public bool IsDownloadComplete
        {
            get => _isDownloadComplete;
            set
            {
                _isDownloadComplete = value;
                OnPropertyChanged();
            }
        }

        public bool IsRecording
        {
            get => _isRecording;
            set
            {
                _isRecording = value;
                OnPropertyChanged();
            }
        }

        [NotMapped]
        [XmlIgnore]
        [JsonIgnore]
        public bool IsExporting
        {
            get => _isExporting;
            set
            {
                _isExporting = value;
                OnPropertyChanged();
            }
        }

        public int Width
        {
            get => _width;
            set
            {
                _width = value;
                OnPropertyChanged();
            }
        }

        public int Height
        {
            get => _height;
            set
            {
                _height = value;
                OnPropertyChanged();
            }
        }

        public DateTime CreatedAt
        {
            get => _createdAt;
            set
            {
                _createdAt = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Maps to the column "Channel_Id". As an auto-property it raises no PropertyChanged when
        /// set.
        /// </summary>
        [Column("Channel_Id")]
        public long? ChannelId { get; set; }

        /// <summary>
        /// The Channel object is left out of XML and JSON, while ChannelName and ChannelId are
        /// still written.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        public virtual Channel Channel
        {
            get => _channel;
            set
            {
                _channel = value;
                OnPropertyChanged();
            }
        }

        public VideoType Type
        {
            get => _type;
            set
            {
                _type = value;
                OnPropertyChanged();
            }
        }

        public bool IsLocalMedia
        {
            get => _isLocalMedia;
            set
            {
                _isLocalMedia = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Nullable, and the constructor sets it to null.
        /// </summary>
        public AlarmType? AlarmType
        {
            get => _alarmType;
            set
            {
                _alarmType = value;
                OnPropertyChanged();
            }
        }

        [NotMapped]
        [XmlIgnore]
        [JsonIgnore]
        public bool IsConverting
        {
            get => _isConverting;
            set
            {
                _isConverting = value;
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
        /// Cancel flag that exists only in memory, alongside the other download flags.
        /// </summary>
        [NotMapped]
        [XmlIgnore]
        [JsonIgnore]
        public bool IsDownloadCancelled
        {
            get => _isDownloadCancelled;
            set
            {
                _isDownloadCancelled = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Defaults to a regular, local clip with no alarm type. No handler can be subscribed yet,
        /// so these setters raise no visible events.
        /// </summary>
        public Video()
        {
            Type = VideoType.Regular;
            IsLocalMedia = true;
            AlarmType = null;
        }

        /// <summary>
        /// Copies only IsDownloading, IsRecording, IsExporting and IsDownloadComplete, each through
        /// its setter so change events fire. Name, sizes, paths and the remaining flags stay
        /// unchanged. The video argument must not be null, or the first read throws.
        /// </summary>
        public void Copy(Video video)
        {
            IsDownloading = video.IsDownloading;
            IsRecording = video.IsRecording;
            IsExporting = video.IsExporting;
            IsDownloadComplete = video.IsDownloadComplete;
        }

        /// <summary>
        /// CallerMemberName fills in the calling property's name. The null-conditional call skips
        /// raising when there are no subscribers. The method is virtual so derived classes can
        /// override it.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
