/*
 * Models one configured alarm as a persisted, change-notifying entity: what triggers it (alarm
 * sources), what it does (actions), when it is armed (weekly schedules), plus its type, status and
 * an optional face-recognition group. Each settable property stores its value and then raises a
 * change notification through the NotifyPropertyChanged base. IsDevice and IsChannel are computed
 * from Type and are not stored. IsScheduledAt checks a moment against the schedule for that
 * weekday.
 */
using ValvoTec.Model.FaceRecognition;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Xml.Serialization;

namespace ValvoTec.Model.Alarms
{
    public class Alarm : NotifyPropertyChanged, IPersistenceModel
    {
        #region Private members
        private long _id;
        private string _name;
        private string _description;
        private List<AlarmSource> _alarmSources;
        private List<BaseAction> _actions;
        private List<Schedule> _schedules;
        private AlarmStatus _status;
        private AlarmType _alarmType;
        private bool _hasCascaded;
        private FaceRecognitionGroupInfo _faceDictionary;
        #endregion
        #region Public properties
        /// <summary>
        /// The database generates the identity on insert. It is left out of XML and JSON output, so
        /// serialized alarms carry no key.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [XmlIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public long Id
        {
            set
            {
                _id = value;
                OnPropertyChanged("Id");

            }
            get
            {
                return _id;
            }
        }

        /// <summary>
        /// DataAnnotations validation rejects a null, empty or whitespace-only name with this
        /// message.
        /// </summary>
        [Required(ErrorMessage = "Empty alarm name.")]
        public string Name
        {
            set
            {
                _name = value;
                OnPropertyChanged("Name");
            }
            get
            {
                return _name;
            }
        }

        public string Description
        {
            set
            {
                _description = value;
                OnPropertyChanged("Description");
            }
            get
            {
                return _description;
            }
        }

        public virtual List<BaseAction> Actions
        {
            set
            {
                _actions = value;
                OnPropertyChanged("Actions");
            }
            get
            {
                return _actions;
            }
        }

        public AlarmStatus Status
        {
            set
            {
                _status = value;
                OnPropertyChanged("Status");
            }
            get
            {
                return _status;
            }
        }

        public virtual List<AlarmSource> AlarmSources
        {
            set
            {
                _alarmSources = value;
                OnPropertyChanged("AlarmSources");

            }
            get
            {
                return _alarmSources;
            }
        }
        /// <summary>
        /// The constructor does not create this, unlike the three lists, so it stays null until
        /// assigned.
        /// </summary>
        public virtual FaceRecognitionGroupInfo FaceDictionary
        {
            set
            {
                _faceDictionary = value;
                OnPropertyChanged("FaceDictionary");

            }
            get
            {
                return _faceDictionary;
            }
        }

        public AlarmType Type
        {
            set
            {
                _alarmType = value;
                OnPropertyChanged("Type");
            }
            get
            {
                return _alarmType;
            }
        }

        /// <summary>
        /// Computed from Type and not mapped to a column. It is true only for the storage-failure
        /// and full-disk types.
        /// </summary>
        [NotMapped]
        public bool IsDevice
        {
            get
            {
                if (Type == AlarmType.StorageFailure || Type == AlarmType.FullDisk)
                    return true;
                return false;
            }
        }

        /// <summary>
        /// True for the fifteen channel-level types listed. A type in neither this list nor
        /// IsDevice's gives false for both.
        /// </summary>
        [NotMapped]
        public bool IsChannel
        {
            get
            {
                if (Type == AlarmType.Masking || Type == AlarmType.VideoMotion || Type == AlarmType.VideoLoss ||
                    Type == AlarmType.LeftDetection || Type == AlarmType.TakenAwayDetection || Type == AlarmType.SceneChange ||
                    Type == AlarmType.CrossLineDetection || Type == AlarmType.CrossRegionDetection || Type == AlarmType.FaceDetection ||
                    Type == AlarmType.FaceRecognition || Type == AlarmType.FaceRecognized || Type == AlarmType.FaceUnrecognized  ||
                    Type == AlarmType.TrafficJunction || Type == AlarmType.LPRAuthorized || Type == AlarmType.LPRUnauthorized)
                    return true;
                return false;
            }
        }

        public virtual List<Schedule> Schedules
        {
            set
            {
                _schedules = value;
                OnPropertyChanged("Schedules");
            }
            get
            {
                return _schedules;
            }
        }

        /// <summary>
        /// Excluded from XML and JSON output only. No NotMapped attribute is present.
        /// </summary>
        [XmlIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public bool HasCascaded
        {
            set
            {
                _hasCascaded = value;
                OnPropertyChanged("HasCascaded");

            }
            get
            {
                return _hasCascaded;
            }
        }

        #endregion
        #region Constructors
        /// <summary>
        /// All three lists start empty rather than null, so IsScheduledAt and other callers can
        /// enumerate them on a new alarm.
        /// </summary>
        public Alarm()
        {
            AlarmSources = new List<AlarmSource>();
            Actions = new List<BaseAction>();
            Schedules = new List<Schedule>();
        }
        #endregion
        #region Public methods

        /// <summary>
        /// Picks the first schedule whose DayOfWeek matches and that has at least one period; any
        /// later schedule for the same weekday is ignored. Only the time of day is compared, and
        /// both bounds are inclusive. Example: with a Monday period of 08:00–18:00, Monday 18:00
        /// gives true and Tuesday 09:00 gives false. A period whose end is earlier than its start
        /// matches no time. Any exception, such as a null Schedules list, is swallowed and the
        /// result is false.
        /// </summary>
        public bool IsScheduledAt(DateTime time)
        {
            try
            {
                bool isScheduled = false;
                Schedule schedule = Schedules.FirstOrDefault(s => (s.DayOfWeek == time.DayOfWeek) && (s.TimePeriods.Count > 0));
                if ((schedule != null) &&
                    schedule.TimePeriods.Any(p => (p.StartTime.TimeOfDay <= time.TimeOfDay) && (time.TimeOfDay <= p.EndTime.TimeOfDay)))
                {
                    isScheduled = true;
                }                
                return isScheduled;
            }
            catch (Exception)
            {
            }

            return false;
        }
        #endregion
    }
}
