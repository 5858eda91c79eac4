/*
 * Records one occurrence of an alarm for storage and UI binding: a database-generated identity Id,
 * the alarm and device it came from, its channel, its start and end times, a review status and a
 * comment. The setters of the backed properties raise OnPropertyChanged from the
 * NotifyPropertyChanged base so bound views refresh; Id, AlarmId and DeviceId are auto-properties
 * and raise nothing. Id, AlarmId, AlarmName, AlarmType and Device carry XmlIgnore and JsonIgnore,
 * so they are left out of XML and JSON output.
 */
using Newtonsoft.Json;
using ValvoTec.Model.Devices;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Xml.Serialization;

namespace ValvoTec.Model.Alarms
{
    public class AlarmLog : NotifyPropertyChanged, IPersistenceModel
    {
        [XmlIgnore]
        [JsonIgnore]
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long Id { get; set; }

        [XmlIgnore]
        [JsonIgnore]
        public long AlarmId { get; set; }

        private string _alarmName;
        [XmlIgnore]
        [JsonIgnore]
        public string AlarmName
        {
            get { return _alarmName; }
            set { _alarmName = value; OnPropertyChanged("AlarmName"); }
        }

        private AlarmType _alarmType;
        [XmlIgnore]
        [JsonIgnore]
        public AlarmType AlarmType
        {
            get { return _alarmType; }
            set { _alarmType = value; OnPropertyChanged("AlarmType"); }
        }

        private AlarmLogStatus _alarmLogStatus;
        public AlarmLogStatus AlarmLogStatus
        {
            get { return _alarmLogStatus; }
            set { _alarmLogStatus = value; OnPropertyChanged("AlarmLogStatus"); }
        }

        private DateTime _startDateTime;
        public DateTime StartDateTime
        {
            get { return _startDateTime; }
            set { _startDateTime = value; OnPropertyChanged("StartDateTime"); }
        }

        private DateTime _endDateTime;
        public DateTime EndDateTime
        {
            get { return _endDateTime; }
            set { _endDateTime = value;  OnPropertyChanged("EndDateTime"); }
        }

        /// <summary>
        /// _result backs Comment; OnPropertyChanged reports the property name Comment, not the
        /// field name.
        /// </summary>
        private string _result;
        public string Comment
        {
            get { return _result; }
            set { _result = value; OnPropertyChanged("Comment"); }
        }

        /// <summary>
        /// Column maps DeviceId to the Device_Id column. Setting Device does not update DeviceId,
        /// and setting DeviceId does not update Device.
        /// </summary>
        [Column("Device_Id")]
        public long DeviceId { get; set; }

        private Device _device;
        [XmlIgnore]
        [JsonIgnore]
        public Device Device
        {
            get { return _device; }
            set { _device = value; OnPropertyChanged("Device"); }
        }

        private int _channelNumber;
        public int ChannelNumber
        {
            get { return _channelNumber; }
            set { _channelNumber = value; OnPropertyChanged("ChannelNumber"); }
        }

        private bool _keepLog;
        public bool KeepLog
        {
            get { return _keepLog; }
            set { _keepLog = value; OnPropertyChanged("KeepLog"); }
        }
    }
}
