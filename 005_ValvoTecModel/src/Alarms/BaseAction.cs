/*
 * Abstract base for every alarm action. Each subclass sets AlarmActionType in its constructor and
 * implements Compare. The XmlInclude list lets XmlSerializer write and read subclass instances
 * held through BaseAction-typed members such as Alarm.Actions. It raises its own change
 * notifications instead of using the NotifyPropertyChanged base that Alarm uses.
 */
using Newtonsoft.Json;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

namespace ValvoTec.Model.Alarms
{
    [XmlInclude(typeof(CustomMessageAction))]
    [XmlInclude(typeof(DeviceAction))]
    [XmlInclude(typeof(EmailAction))]
    [XmlInclude(typeof(PtzPresetAction))]
    [XmlInclude(typeof(PlaySoundAction))]
    public abstract class BaseAction : INotifyPropertyChanged, IPersistenceModel
    {
        /// <summary>
        /// Content equality used instead of Id. Subclasses check the action type, then their own
        /// fields.
        /// </summary>
        public abstract bool Compare(BaseAction action);

        #region IPersistenceModel Members

        private long _id;
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [XmlIgnore]
        [JsonIgnore]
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

        #endregion

        #region Members
        public long AlarmId { get; set; }

        private Alarm _alarm;
        /// <summary>
        /// Ignored in serialization because serializing it would loop back through Alarm.Actions to
        /// this action.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        public virtual Alarm Alarm
        {
            get { return _alarm; }
            set
            {
                _alarm = value;
                OnPropertyChanged("Alarm");
            }
        }

        private AlarmActionType _alarmActionType;
        /// <summary>
        /// On a non-nullable enum this attribute never fails, because a value is always present.
        /// </summary>
        [Required(ErrorMessage = "Empty action type.")]
        public AlarmActionType AlarmActionType
        {
            set
            {
                _alarmActionType = value;
                OnPropertyChanged("AlarmActionType");
            }
            get
            {
                return _alarmActionType;
            }
        }

        #endregion

        #region Events
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName supplies the property name when called without an argument. The setters
        /// here pass it explicitly.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }

        }
        #endregion
    }
}
