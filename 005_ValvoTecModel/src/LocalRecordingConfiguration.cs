using Newtonsoft.Json;
using ValvoTec.Model.Devices;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Xml.Serialization;

namespace ValvoTec.Model
{
    /// <summary>
    /// Informações de configuração de gravação local de um canal.
    /// </summary>
    public class LocalRecordingConfiguration : IPersistenceModel
    {
        /// <summary>
        /// Id da configuração (Is igual ao Id do canal).
        /// </summary>
        [Key, XmlIgnore, JsonIgnore]
        public long Id { get; private set; }

        /// <summary>
        /// Id do canal que será gravado.
        /// </summary>
        public long ChannelId { get; set; }

        /// <summary>
        /// Canal desta configuração
        /// </summary>
        [XmlIgnore, JsonIgnore]
        public virtual Channel Channel { get; set; }

        /// <summary>
        /// Lista de agendamentos.
        /// </summary>
        public virtual List<Schedule> Schedules { get; set; }

        /// <summary>
        /// Indica se esta habilitado.
        /// </summary>
        public bool IsEnabled { get; set; }

        /// <summary>
        /// Indica se é para gravar stream extra do canal.
        /// </summary>
        public bool IsExtra { get; set; }

        /// <summary>
        /// Indica se canal está parado por falta de espaço livre em disco.
        /// </summary>
        [NotMapped, XmlIgnore, JsonIgnore]
        public bool IsWaiting { get; set; }

        /// <summary>
        /// Indica se esta sendo gravado no momento.
        /// </summary>
        [NotMapped, XmlIgnore, JsonIgnore]
        public bool IsRecording { get; set; }

        /// <summary>
        /// Construtor padrão
        /// </summary>
        public LocalRecordingConfiguration()
        {
            // A default instance has Id 0 and no schedules; Initialize fills in the 24x7 default.
            this.Schedules = new List<Schedule>();
        }

        /// <summary>
        /// Construtor de clonagem
        /// </summary>
        /// <param name="recordingConfiguration"></param>
        public LocalRecordingConfiguration(LocalRecordingConfiguration recordingConfiguration)
        {
            // Id is taken from ChannelId rather than from the source Id, so both stay equal.
            this.Id = recordingConfiguration.ChannelId;
            this.ChannelId = recordingConfiguration.ChannelId;
            // Schedules are copied with Id 0. Only ChannelId is copied; the Channel object stays
            // null.
            this.Schedules = CloneSchedules(recordingConfiguration.Schedules, false);
            this.IsEnabled = recordingConfiguration.IsEnabled;
            this.IsExtra = recordingConfiguration.IsExtra;
            // These runtime-only flags are carried over even though they are not stored.
            this.IsWaiting = recordingConfiguration.IsWaiting;
            this.IsRecording = recordingConfiguration.IsRecording;
        }

        /// <summary>
        /// Inicializa com agendamento normalo, 24x7.
        /// </summary>
        public void Initialize()
        {
            // Replaces any existing schedules with seven new ones, one per day from Sunday (0) to
            // Saturday (6).
            Schedules = new List<Schedule>();
            for (int i = 0; i < 7; i++)
            {
                // Each day gets one Normal period on today's local date, from 00:00:00 to 23:59:59
                // (one day minus one second).
                Schedule schedule = new Schedule() { DayOfWeek = (DayOfWeek)i, TimePeriods = new List<TimePeriod>() { new TimePeriod { PeriodType = PeriodType.Normal, StartTime = DateTime.Today, EndTime = DateTime.Today.AddDays(1).AddSeconds(-1), } } };
                Schedules.Add(schedule);
            }
        }

        /// <summary>
        /// Clona lista de agendamentos
        /// </summary>
        /// <param name="origin">Agendamento original</param>
        /// <returns></returns>
        public List<Schedule> CloneSchedules(List<Schedule> origin, bool keepId = true)
        {
            List<Schedule> schedules = new List<Schedule>();
            // origin must not be null, or foreach throws NullReferenceException.
            foreach (var originalSchedule in origin)
            {
                Schedule schedule = new Schedule() { Id = keepId ? originalSchedule.Id : 0, DayOfWeek = originalSchedule.DayOfWeek };
                // Periods point to the new schedule, so the copy shares no schedule objects with
                // the original.
                schedule.TimePeriods = CloneTimePeriods(originalSchedule.TimePeriods, schedule);
                schedules.Add(schedule);
            }
            return schedules;
        }

        /// <summary>
        /// Clona lista de intervalor de tempo. 
        /// </summary>
        /// <param name="origin">Intervalos originais.</param>
        /// <returns></returns>
        public List<TimePeriod> CloneTimePeriods(List<TimePeriod> origin, Schedule schedule)
        {
            // Each period keeps its own Id, but ScheduleId comes from the new schedule, which is 0
            // when keepId is false.
            return origin.Select(timePeriod => new TimePeriod
            {
                Id = timePeriod.Id,
                ScheduleId = schedule.Id,
                Schedule = schedule,
                PeriodType = timePeriod.PeriodType,
                StartTime = timePeriod.StartTime,
                EndTime = timePeriod.EndTime
            }).ToList();
        }
    }
}
