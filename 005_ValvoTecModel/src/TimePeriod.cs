using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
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

        public DayOfWeek DayOfWeek { get; set; }

        /// <summary>
        /// Joins the periods with the same start and end time of day into one period holding all
        /// their types, the way a device stores a day: one slot per time range, with a type mask.
        /// The list is changed in place. A joined group is replaced by a new period, so the periods
        /// passed in keep their own types; a period with no partner stays in the list as it is.
        /// </summary>
        public static void JoinByPeriodType(List<TimePeriod> timePeriods)
        {
            if (timePeriods == null)
            {
                return;
            }

            var joined = new List<TimePeriod>();
            // GroupBy keeps the order in which each time range first appears.
            foreach (var group in timePeriods.GroupBy(p => new { Start = p.StartTime.TimeOfDay, End = p.EndTime.TimeOfDay }))
            {
                var first = group.First();
                if (group.Count() == 1)
                {
                    joined.Add(first);
                    continue;
                }

                joined.Add(new TimePeriod
                {
                    StartTime = first.StartTime,
                    EndTime = first.EndTime,
                    DayOfWeek = first.DayOfWeek,
                    PeriodType = group.Aggregate((PeriodType)0, (type, period) => type | period.PeriodType)
                });
            }

            timePeriods.Clear();
            timePeriods.AddRange(joined);
        }
    }
}
