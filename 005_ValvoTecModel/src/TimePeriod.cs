using Newtonsoft.Json;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Xml.Serialization;

namespace ValvoTec.Model
{
    /// <summary>
    /// A period of a schedule's day.
    /// </summary>
    public class TimePeriod : NotifyPropertyChanged, IPersistenceModel
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long Id { get; set; }

        [XmlIgnore, JsonIgnore]
        public long ScheduleId { get; set; }

        [XmlIgnore, JsonIgnore]
        public virtual Schedule Schedule { get; set; }

        public PeriodType PeriodType { get; set; }

        [Column("FromTimeUTC")]
        public DateTime StartTime { get; set; }

        [Column("ToTimeUTC")]
        public DateTime EndTime { get; set; }
    }
}
