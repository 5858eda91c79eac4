/*
 * Models one channel of a device for Entity Framework storage, XML and JSON serialization, and UI
 * binding through change notification. Properties without [NotMapped] are stored columns or
 * navigations. [NotMapped] properties hold runtime state such as playback, recording and selection
 * flags, which are never saved. Every setter except DeviceId and the two plain list navigations
 * stores the value and then calls OnPropertyChanged with the property name, even when the value is
 * unchanged. The copy constructor carries over only the stored configuration.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Xml.Serialization;
using Newtonsoft.Json;
using ValvoTec.Model.DeviceSettings.Enums;
using ValvoTec.Model.FaceRecognition;
using ValvoTec.Model.LicensePlate;

#endregion

namespace ValvoTec.Model.Devices
{
    /// <summary>
    /// Fields from _id through _extraHeight, plus _fisheyeType, _fisheyeVisualization, _isFisheye,
    /// _ptzTours and _lprChannel, back stored or serialized properties. The [NotMapped] fields from
    /// _isShowing onward exist only in memory.
    /// </summary>
    [Serializable]
    public class Channel : NotifyPropertyChanged, IPersistenceModel, IChannel
    {
        private long _id;
        private string _name;
        private int _number;
        private bool _isSingle;
        private Device _device;
        private int _mainWidth;
        private int _mainHeight;
        private int _extraWidth;
        private int _extraHeight;

        /// <summary>
        /// Runtime flags start as false, and _currentTime starts as DateTime.MinValue, until a
        /// caller sets them; nothing here derives them from one another.
        /// </summary>
        private bool _isShowing;
        private bool _isPlayingBack;
        private bool _isSeekingChannel;
        private bool _isDownloading;
        private bool _isSelected;
        private bool _isAlarmTriggered;
        private DateTime _currentTime;
        private PtzOperation _currentPtz;
        private bool _isAudioBidirectionalOn;
        private bool _isRecordingMain;
        private bool _isRecordingExtra;
        private FisheyeType _fisheyeType;
        private FisheyeVisualization _fisheyeVisualization;
        private VirtualLineDrawMode _currentVirtualLineDrawMode;
        private List<PtzPreset> _ptzPresets;
        private List<PtzTour> _ptzTours;
        private bool _isFisheye;
        private LPRChannel _lprChannel;
        private List<FaceRecognitionGroupInfo> _faceRecognitionGroups;
        private bool _isSMDCapable;
        private List<SmartMotionType> _smartMotionTypes;
        private int _gridRows;
        private int _gridColumns;

        /// <summary>
        /// The database assigns Id on insert through an identity column, so new channels normally
        /// keep 0 until they are saved.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long Id
        {
            get => _id;
            set
            {
                _id = value;
                OnPropertyChanged("Id");
            }
        }

        public string Name
        {
            get => _name;
            set
            {
                _name = value;
                OnPropertyChanged("Name");
            }
        }

        /// <summary>
        /// Order 1 of the composite unique index "UniqueDeviceChannel" over (Number, DeviceId). A
        /// channel number may repeat across devices but not within one device, so inserting a
        /// second channel 3 for the same device fails at the database.
        /// </summary>
        [Index("UniqueDeviceChannel", 1, IsUnique = true)]
        public int Number
        {
            get => _number;
            set
            {
                _number = value;
                OnPropertyChanged("Number");
            }
        }

        public bool IsSingle
        {
            get => _isSingle;
            set
            {
                _isSingle = value;
                OnPropertyChanged("IsSingle");
            }
        }

        /// <summary>
        /// Order 2 of the same unique index, and the foreign key behind Device. It is an
        /// auto-property, so unlike the other scalars it raises no change notification.
        /// </summary>
        [Index("UniqueDeviceChannel", 2, IsUnique = true)]
        public long DeviceId { get; set; }

        /// <summary>
        /// The back-reference to the owning device is left out of XML and JSON output. Being
        /// virtual, Entity Framework may load it lazily, so it can be null on a detached or copied
        /// channel.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        public virtual Device Device
        {
            get => _device;
            set
            {
                _device = value;
                OnPropertyChanged("Device");
            }
        }

        /// <summary>
        /// MainWidth/MainHeight and ExtraWidth/ExtraHeight are two separate size pairs, both
        /// stored. Each is 0 until assigned, and no setter checks for a positive value.
        /// </summary>
        public int MainWidth
        {
            get => _mainWidth;
            set
            {
                _mainWidth = value;
                OnPropertyChanged("MainWidth");
            }
        }

        public int MainHeight
        {
            get => _mainHeight;
            set
            {
                _mainHeight = value;
                OnPropertyChanged("MainHeight");
            }
        }

        public int ExtraWidth
        {
            get => _extraWidth;
            set
            {
                _extraWidth = value;
                OnPropertyChanged("ExtraWidth");
            }
        }

        public int ExtraHeight
        {
            get => _extraHeight;
            set
            {
                _extraHeight = value;
                OnPropertyChanged("ExtraHeight");
            }
        }

        public FisheyeType FisheyeType
        {
            get => _fisheyeType;
            set
            {
                _fisheyeType = value;
                OnPropertyChanged("FisheyeType");
            }
        }

        public FisheyeVisualization FisheyeVisualization
        {
            get => _fisheyeVisualization;
            set
            {
                _fisheyeVisualization = value;
                OnPropertyChanged("FisheyeVisualization");
            }
        }

        /// <summary>
        /// The [NotMapped] state properties below have no column and are excluded from XML and
        /// JSON. They reset to defaults whenever a channel is loaded or copied.
        /// </summary>
        [NotMapped]
        [XmlIgnore]
        [JsonIgnore]
        public bool IsShowing
        {
            get => _isShowing;
            set
            {
                _isShowing = value;
                OnPropertyChanged("IsShowing");
            }
        }

        [NotMapped]
        [XmlIgnore]
        [JsonIgnore]
        public bool IsPlayingBack
        {
            get => _isPlayingBack;
            set
            {
                _isPlayingBack = value;
                OnPropertyChanged("IsPlayingBack");
            }
        }

        [NotMapped]
        [XmlIgnore]
        [JsonIgnore]
        public bool IsSeekingChannel
        {
            get => _isSeekingChannel;
            set
            {
                _isSeekingChannel = value;
                OnPropertyChanged("IsSeekingChannel");
            }
        }

        [NotMapped]
        [XmlIgnore]
        [JsonIgnore]
        public bool IsDownloading
        {
            get => _isDownloading;
            set
            {
                _isDownloading = value;
                OnPropertyChanged("IsDownloading");
            }
        }

        [NotMapped]
        [XmlIgnore]
        [JsonIgnore]
        public VirtualLineDrawMode CurrentVirtualLineDrawMode
        {
            get => _currentVirtualLineDrawMode;
            set
            {
                _currentVirtualLineDrawMode = value;
                OnPropertyChanged("CurrentVirtualLineDrawMode");
            }
        }

        [NotMapped]
        [XmlIgnore]
        [JsonIgnore]
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                _isSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }

        [NotMapped]
        [XmlIgnore]
        [JsonIgnore]
        public bool IsAlarmTriggered
        {
            get => _isAlarmTriggered;
            set
            {
                _isAlarmTriggered = value;
                OnPropertyChanged("IsAlarmTriggered");
            }
        }

        /// <summary>
        /// This is a plain virtual navigation without notification. The constructors never
        /// initialise it, so it stays null unless Entity Framework or a caller fills it.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        public virtual List<MapChannel> MapChannels { get; set; }

        [NotMapped]
        [XmlIgnore]
        [JsonIgnore]
        public DateTime CurrentTime
        {
            get => _currentTime;
            set
            {
                _currentTime = value;
                OnPropertyChanged("CurrentTime");
            }
        }

        [NotMapped]
        [XmlIgnore]
        [JsonIgnore]
        public PtzOperation CurrentPtz
        {
            get => _currentPtz;
            set
            {
                _currentPtz = value;
                OnPropertyChanged("CurrentPtz");
            }
        }

        /// <summary>
        /// Presets are stored but excluded from serialization, whereas PtzTours below is
        /// serialized. Replacing the list raises a notification, but adding to or removing from it
        /// does not.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        public virtual List<PtzPreset> PtzPresets
        {
            get => _ptzPresets;
            set
            {
                _ptzPresets = value;
                OnPropertyChanged("PtzPresets");
            }
        }

        public virtual List<PtzTour> PtzTours
        {
            get => _ptzTours;
            set
            {
                _ptzTours = value;
                OnPropertyChanged("PtzTours");
            }
        }

        /// <summary>
        /// This is virtual yet [NotMapped], so Entity Framework neither stores nor lazy-loads it.
        /// It stays null until a caller assigns a list.
        /// </summary>
        [NotMapped]
        [XmlIgnore]
        [JsonIgnore]
        public virtual List<FaceRecognitionGroupInfo> FaceRecognitionGroups
        {
            get => _faceRecognitionGroups;
            set
            {
                _faceRecognitionGroups = value;
                OnPropertyChanged("FaceRecognitionGroups");
            }
        }
        
        [NotMapped]
        [XmlIgnore]
        [JsonIgnore]
        public bool IsSMDCapable
        {
            get => _isSMDCapable;
            set
            {
                _isSMDCapable = value;
                OnPropertyChanged("IsSMDCapable");
            }
        }

        [NotMapped]
        [XmlIgnore]
        [JsonIgnore]
        public List<SmartMotionType> SmartMotionTypes
        {
            get => _smartMotionTypes;
            set
            {
                _smartMotionTypes = value;
                OnPropertyChanged("SmartMotionTypes");
            }
        }

        [NotMapped]
        [XmlIgnore]
        [JsonIgnore]
        public int GridRows
        {
            get => _gridRows;
            set
            {
                _gridRows = value;
                OnPropertyChanged("GridRows");
            }
        }

        /// <summary>
        /// The getter and setter use _gridColumns, and the notification name is "GridColums",
        /// exactly as the property is spelled. Bindings must use that spelling to receive updates.
        /// </summary>
        [NotMapped]
        [XmlIgnore]
        [JsonIgnore]
        public int GridColums
        {
            get => _gridColumns;
            set
            {
                _gridColumns = value;
                OnPropertyChanged("GridColums");
            }
        }

        [NotMapped]
        [XmlIgnore]
        [JsonIgnore]
        public bool IsRecordingMain
        {
            get => _isRecordingMain;
            set
            {
                _isRecordingMain = value;
                OnPropertyChanged("IsRecordingMain");
            }
        }

        [NotMapped]
        [XmlIgnore]
        [JsonIgnore]
        public bool IsAudioBidirectionalOn
        {
            get => _isAudioBidirectionalOn;
            set
            {
                _isAudioBidirectionalOn = value;
                OnPropertyChanged("IsAudioBidirectionalOn");
            }
        }

        [NotMapped]
        [XmlIgnore]
        [JsonIgnore]
        public bool IsRecordingExtra
        {
            get => _isRecordingExtra;
            set
            {
                _isRecordingExtra = value;
                OnPropertyChanged("IsRecordingExtra");
            }
        }

        /// <summary>
        /// Unlike the runtime flags around it, IsFisheye is stored and serialized together with
        /// FisheyeType and FisheyeVisualization.
        /// </summary>
        public bool IsFisheye
        {
            get => _isFisheye;
            set
            {
                _isFisheye = value;
                OnPropertyChanged("IsFisheye");
            }
        }

        [XmlIgnore]
        [JsonIgnore]
        public virtual LPRChannel LPRChannel
        {
            get => _lprChannel;
            set
            {
                _lprChannel = value;
                OnPropertyChanged("LPRChannel");
            }
        }

        /// <summary>
        /// This is a plain virtual navigation with no notification. The copy constructor shares its
        /// list reference instead of copying it.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        public virtual List<CameraGridSetup> CameraGridSetups { get; set; }

        /// <summary>
        /// The stored lists start empty so callers can add presets, tours and grid setups without a
        /// null check. IsSingle is assigned explicitly, which raises its notification during
        /// construction. MapChannels, FaceRecognitionGroups, SmartMotionTypes and LPRChannel are
        /// left null.
        /// </summary>
        public Channel()
        {
            this.IsSingle = false;
            this.PtzPresets = new List<PtzPreset>();
            this.PtzTours = new List<PtzTour>();
            this.CameraGridSetups = new List<CameraGridSetup>();
        }

        /// <summary>
        /// This constructor does not chain to the parameterless one, so PtzPresets, MapChannels,
        /// Device, LPRChannel and all runtime state stay at their defaults (null or false) in the
        /// copy. Each assignment goes through its setter and raises a notification on the new
        /// instance.
        /// </summary>
        public Channel(Channel channel)
        {
            // The copy keeps the source Id, Number and DeviceId. Adding it to the same context as
            // the source would therefore hit the key or the unique (Number, DeviceId) index.
            Id = channel.Id;
            Name = channel.Name;
            Number = channel.Number;
            IsSingle = channel.IsSingle;
            DeviceId = channel.DeviceId;
            MainWidth = channel.MainWidth;
            MainHeight = channel.MainHeight;
            ExtraWidth = channel.ExtraWidth;
            ExtraHeight = channel.ExtraHeight;
            FisheyeType = channel.FisheyeType;
            FisheyeVisualization = channel.FisheyeVisualization;
            // Each tour is rebuilt through new PtzTour(ptz), so editing a tour in the copy does
            // not affect the source list. If the source PtzTours is null, Select throws
            // ArgumentNullException.
            PtzTours = channel.PtzTours.Select(ptz => new PtzTour(ptz)).ToList();
            IsFisheye = channel.IsFisheye;
            // The list reference is assigned directly, so both channels share one CameraGridSetups
            // list, and adding to or removing from it on either channel affects the other.
            CameraGridSetups = channel.CameraGridSetups;
        }
    }
}
