/*
 * Links an alarm to what raises it. The source is either a whole device (IsDevice true) or one
 * channel of a device (ChannelNumber). It holds foreign keys plus navigation properties for both
 * the alarm and the device.
 */
using ValvoTec.Model.Devices;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Xml.Serialization;

namespace ValvoTec.Model.Alarms
{
    public class AlarmSource : IPersistenceModel
    {
        #region IPersistenceModel Members

        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [XmlIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public long Id
        {
            set;
            get;
        }
        #endregion

        public long AlarmId
        {
            get;
            set;
        }

        [XmlIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public virtual Alarm Alarm
        {
            get; set;
        }

        public long DeviceId
        {
            get;
            set;
        }
        public virtual Device Device
        {
            set;
            get;
        }

        public int ChannelNumber
        {
            set;
            get;
        }

        public bool IsDevice
        {
            get;
            set;
        }

        /// <summary>
        /// Runtime-only flag. It is neither stored nor serialized.
        /// </summary>
        [NotMapped]
        [XmlIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public bool IsActive
        {
            get;
            set;
        }

        public AlarmSource()
        {
        }
        /// <summary>
        /// Device-level source: IsDevice is set and ChannelNumber keeps its default of 0.
        /// </summary>
        public AlarmSource(Device device)
        {
            Device = device;
            IsDevice = true;
        }

        /// <summary>
        /// Channel-level source: IsDevice stays false.
        /// </summary>
        public AlarmSource(Device device, int number)
        {
            Device = device;
            ChannelNumber = number;
        }

        /// <summary>
        /// The copy shares the same Device and Alarm references. Id and both foreign keys stay 0.
        /// </summary>
        public AlarmSource(AlarmSource alarmSource)
        {
            Device = alarmSource.Device;
            Alarm = alarmSource.Alarm;
            ChannelNumber = alarmSource.ChannelNumber;
        }
    }
}
