using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using ValvoTec.Core;
using ValvoTec.Model;
using ValvoTec.ViewModel.Commands;

namespace ValvoTec.ViewModel.DeviceSettings
{
    /// <summary>
    /// The alarm schedule of the alarm settings: one row of half-hour cells per weekday, at most
    /// six periods a day as the device takes them.
    /// </summary>
    public class AlarmPeriodViewModel : ModalViewModelBase
    {
        public const int CellsPerDay = 48;
        public const int MaxPeriodsPerDay = 6;
        private static readonly TimeSpan Cell = TimeSpan.FromMinutes(30);
        private readonly bool[][] _lastValid = Enumerable.Range(0, 7).Select(d => new bool[CellsPerDay]).ToArray();
        private List<Schedule> _periodList = new List<Schedule>();

        public AlarmPeriodViewModel(IViewManager viewManager) : base(viewManager)
        {
        }

        /// <summary>
        /// One day's row of a diary control: its index (the control's Tag) and its cells.
        /// </summary>
        public class Day
        {
            public int Index { get; set; }
            public DayOfWeek DayOfWeek => (DayOfWeek)Index;
            public ObservableCollection<DiaryDateTime> CustomDateTimes { get; set; }
        }

        /// <summary>
        /// The cells of each day, Sunday first, as the view's diary controls show them.
        /// </summary>
        public List<Day> Days { get; } = Enumerable.Range(0, 7).Select(d => new Day
        {
            Index = d,
            CustomDateTimes = new ObservableCollection<DiaryDateTime>(Enumerable.Range(0, CellsPerDay).Select(i => new DiaryDateTime { DateTime = DateTime.MinValue.Add(TimeSpan.FromTicks(Cell.Ticks * i)) })),
        }).ToList();

        /// <summary>
        /// The schedules the modal opens with, and, once saved, those it made.
        /// </summary>
        public List<Schedule> PeriodList
        {
            get { return _periodList; }
            set
            {
                _periodList = value ?? new List<Schedule>();
                OnPropertyChanged();
            }
        }

        public ICommand SaveCommand => new DelegateCommand(Save);

        public override void Load()
        {
            for (int day = 0; day < 7; day++)
            {
                var periods = PeriodList.Where(s => (int)s.DayOfWeek == day && s.TimePeriods != null).SelectMany(s => s.TimePeriods).ToList();
                for (int i = 0; i < CellsPerDay; i++)
                {
                    var start = TimeSpan.FromTicks(Cell.Ticks * i);
                    Days[day].CustomDateTimes[i].IsAlarmPeriod = _lastValid[day][i] = periods.Any(p => p.StartTime.TimeOfDay <= start && End(p) > start);
                }
            }
        }

        /// <summary>
        /// A time of day as a period holds it; the end of the day is 23:59:59, as the devices take it.
        /// </summary>
        internal static DateTime TimeOfDay(TimeSpan time) => DateTime.MinValue.Add(time >= TimeSpan.FromDays(1) ? new TimeSpan(23, 59, 59) : time);

        internal static TimeSpan End(TimePeriod period) => period.EndTime.Date > period.StartTime.Date || period.EndTime.TimeOfDay >= new TimeSpan(23, 59, 0) ? TimeSpan.FromDays(1) : period.EndTime.TimeOfDay;

        private static int CountPeriods(IList<DiaryDateTime> cells) => cells.Where((c, i) => c.IsAlarmPeriod && (i == 0 || !cells[i - 1].IsAlarmPeriod)).Count();

        /// <summary>
        /// Called as the user drags over a day's cells; a day past six periods goes back to what it
        /// held before and true ends the drag.
        /// </summary>
        public bool UpdateDiaryControls(int day, int initialPoint, int endPoint)
        {
            var cells = Days[day].CustomDateTimes;
            if (CountPeriods(cells) > MaxPeriodsPerDay)
            {
                for (int i = 0; i < CellsPerDay; i++) cells[i].IsAlarmPeriod = _lastValid[day][i];
                return true;
            }
            for (int i = 0; i < CellsPerDay; i++) _lastValid[day][i] = cells[i].IsAlarmPeriod;
            return false;
        }

        private void Save(object obj)
        {
            var schedules = new List<Schedule>();
            for (int day = 0; day < 7; day++)
            {
                var schedule = new Schedule { DayOfWeek = (DayOfWeek)day, TimePeriods = new List<TimePeriod>() };
                var cells = Days[day].CustomDateTimes;
                for (int i = 0; i < CellsPerDay; i++)
                {
                    if (!cells[i].IsAlarmPeriod || (i > 0 && cells[i - 1].IsAlarmPeriod)) continue;
                    int end = i;
                    while (end < CellsPerDay && cells[end].IsAlarmPeriod) end++;
                    schedule.TimePeriods.Add(new TimePeriod
                    {
                        DayOfWeek = (DayOfWeek)day,
                        PeriodType = PeriodType.Alarm,
                        StartTime = DateTime.MinValue.Add(TimeSpan.FromTicks(Cell.Ticks * i)),
                        EndTime = TimeOfDay(TimeSpan.FromTicks(Cell.Ticks * end)),
                    });
                }
                schedules.Add(schedule);
            }
            PeriodList = schedules;
            _viewManager.CloseModal(this, true);
        }
    }
}
