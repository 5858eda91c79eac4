/*
 * Edits up to six periods of one day, each with a typed start time, end time and alarm flag, plus
 * the days they apply to. Load or LoadPeriodsCommand copies TimePeriods into the six rows. Confirm
 * checks every row, rebuilds TimePeriods from the rows that hold some time, and closes the modal
 * as confirmed. Day flags live in one array indexed by the numeric DayOfWeekAndHoliday value. Most
 * setters raise a change for every property, so the day boxes and the all-days box stay in step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using ValvoTec.Core;
using ValvoTec.Core.Enums;
using ValvoTec.Core.ViewModel;
using ValvoTec.Model;
using ValvoTec.ViewModel.Commands;

namespace ValvoTec.ViewModel.DeviceSettings
{
    /// <summary>
    /// Up to six periods of a day typed as times, applied to the days checked; a period that ends
    /// before it starts is refused.
    /// </summary>
    public class RecordingTimePlanViewModel : ModalViewModelBase, IRecordingTimePlanViewModel
    {
        /// <summary>
        /// Number of editable rows; the six pairs of time properties and the six alarm flags map
        /// onto indexes 0 to 5 of the arrays below.
        /// </summary>
        private const int Periods = 6;
        private readonly TimeSpan[] _start = new TimeSpan[Periods];
        private readonly TimeSpan[] _end = new TimeSpan[Periods];
        private readonly bool[] _alarm = new bool[Periods];
        /// <summary>
        /// Indexed by the numeric DayOfWeekAndHoliday value. Slots 0 to 6 are the ones the all-days
        /// box covers; slot 7 is reached only through DayOfWeek or SelectedDays.
        /// </summary>
        private readonly bool[] _days = new bool[8];
        private List<TimePeriod> _timePeriods = new List<TimePeriod>();

        public RecordingTimePlanViewModel(IViewManager viewManager) : base(viewManager)
        {
        }

        public bool IsTypeSelectorVisible { get; set; }
        public bool IsEditing { get; set; }

        private bool Day(DayOfWeekAndHoliday day) => _days[(int)day];
        /// <summary>
        /// Besides the day's own property, IsAllDaysChecked is raised, because checking or
        /// unchecking any weekday can change it.
        /// </summary>
        private void Day(DayOfWeekAndHoliday day, bool value, string name)
        {
            _days[(int)day] = value;
            OnPropertyChanged(name);
            OnPropertyChanged(nameof(IsAllDaysChecked));
        }

        public bool IsSundayChecked { get => Day(DayOfWeekAndHoliday.Sunday); set => Day(DayOfWeekAndHoliday.Sunday, value, nameof(IsSundayChecked)); }
        public bool IsMondayChecked { get => Day(DayOfWeekAndHoliday.Monday); set => Day(DayOfWeekAndHoliday.Monday, value, nameof(IsMondayChecked)); }
        public bool IsTuesdayChecked { get => Day(DayOfWeekAndHoliday.Tuesday); set => Day(DayOfWeekAndHoliday.Tuesday, value, nameof(IsTuesdayChecked)); }
        public bool IsWednesdayChecked { get => Day(DayOfWeekAndHoliday.Wednesday); set => Day(DayOfWeekAndHoliday.Wednesday, value, nameof(IsWednesdayChecked)); }
        public bool IsThursdayChecked { get => Day(DayOfWeekAndHoliday.Thursday); set => Day(DayOfWeekAndHoliday.Thursday, value, nameof(IsThursdayChecked)); }
        public bool IsFridayChecked { get => Day(DayOfWeekAndHoliday.Friday); set => Day(DayOfWeekAndHoliday.Friday, value, nameof(IsFridayChecked)); }
        public bool IsSaturdayChecked { get => Day(DayOfWeekAndHoliday.Saturday); set => Day(DayOfWeekAndHoliday.Saturday, value, nameof(IsSaturdayChecked)); }

        /// <summary>
        /// All seven weekdays; checking it checks them all.
        /// </summary>
        public bool IsAllDaysChecked
        {
            // Only the first seven slots count, so slot 7 never affects this box.
            get { return _days.Take(7).All(d => d); }
            set
            {
                // Leaves slot 7 as it is. The empty property name then refreshes every binding,
                // including the seven day boxes.
                for (int i = 0; i < 7; i++) _days[i] = value;
                OnPropertyChanged(string.Empty);
            }
        }

        /// <summary>
        /// Write-only: adds one day to the selection without clearing the others, so setting it
        /// twice leaves both days checked.
        /// </summary>
        public DayOfWeekAndHoliday DayOfWeek
        {
            set
            {
                _days[(int)value] = true;
                OnPropertyChanged(string.Empty);
            }
        }

        public List<DayOfWeekAndHoliday> SelectedDays
        {
            // Lists the checked slots in ascending index order; for example, slots 1 and 7 checked
            // give those two enum values in that order.
            get { return Enumerable.Range(0, _days.Length).Where(i => _days[i]).Select(i => (DayOfWeekAndHoliday)i).ToList(); }
            set
            {
                // All eight slots are cleared first, so the list replaces the selection rather
                // than adding to it; null leaves no day checked.
                Array.Clear(_days, 0, _days.Length);
                value?.ForEach(d => _days[(int)d] = true);
                OnPropertyChanged(string.Empty);
            }
        }

        /// <summary>
        /// Writes one row's slot and raises only that row's property; every row property below goes
        /// through here.
        /// </summary>
        private void Set<T>(T[] array, int index, T value, string name)
        {
            array[index] = value;
            OnPropertyChanged(name);
        }

        public TimeSpan PeriodOneStartTime { get => _start[0]; set => Set(_start, 0, value, nameof(PeriodOneStartTime)); }
        public TimeSpan PeriodOneEndTime { get => _end[0]; set => Set(_end, 0, value, nameof(PeriodOneEndTime)); }
        public TimeSpan PeriodTwoStartTime { get => _start[1]; set => Set(_start, 1, value, nameof(PeriodTwoStartTime)); }
        public TimeSpan PeriodTwoEndTime { get => _end[1]; set => Set(_end, 1, value, nameof(PeriodTwoEndTime)); }
        public TimeSpan PeriodThreeStartTime { get => _start[2]; set => Set(_start, 2, value, nameof(PeriodThreeStartTime)); }
        public TimeSpan PeriodThreeEndTime { get => _end[2]; set => Set(_end, 2, value, nameof(PeriodThreeEndTime)); }
        public TimeSpan PeriodFourStartTime { get => _start[3]; set => Set(_start, 3, value, nameof(PeriodFourStartTime)); }
        public TimeSpan PeriodFourEndTime { get => _end[3]; set => Set(_end, 3, value, nameof(PeriodFourEndTime)); }
        public TimeSpan PeriodFiveStartTime { get => _start[4]; set => Set(_start, 4, value, nameof(PeriodFiveStartTime)); }
        public TimeSpan PeriodFiveEndTime { get => _end[4]; set => Set(_end, 4, value, nameof(PeriodFiveEndTime)); }
        public TimeSpan PeriodSixStartTime { get => _start[5]; set => Set(_start, 5, value, nameof(PeriodSixStartTime)); }
        public TimeSpan PeriodSixEndTime { get => _end[5]; set => Set(_end, 5, value, nameof(PeriodSixEndTime)); }
        public bool IsPeriodOneAlarm { get => _alarm[0]; set => Set(_alarm, 0, value, nameof(IsPeriodOneAlarm)); }
        public bool IsPeriodTwoAlarm { get => _alarm[1]; set => Set(_alarm, 1, value, nameof(IsPeriodTwoAlarm)); }
        public bool IsPeriodThreeAlarm { get => _alarm[2]; set => Set(_alarm, 2, value, nameof(IsPeriodThreeAlarm)); }
        public bool IsPeriodFourAlarm { get => _alarm[3]; set => Set(_alarm, 3, value, nameof(IsPeriodFourAlarm)); }
        public bool IsPeriodFiveAlarm { get => _alarm[4]; set => Set(_alarm, 4, value, nameof(IsPeriodFiveAlarm)); }
        public bool IsPeriodSixAlarm { get => _alarm[5]; set => Set(_alarm, 5, value, nameof(IsPeriodSixAlarm)); }

        /// <summary>
        /// The periods the modal opens with; LoadPeriodsCommand puts them in the six rows, and a
        /// confirmed modal leaves the rows typed here.
        /// </summary>
        public List<TimePeriod> TimePeriods
        {
            get { return _timePeriods; }
            set
            {
                // Null becomes an empty list, so LoadPeriods and the getter never see null.
                _timePeriods = value ?? new List<TimePeriod>();
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Refills the rows from TimePeriods and discards anything typed since the last load.
        /// </summary>
        public ICommand LoadPeriodsCommand => new DelegateCommand(o => LoadPeriods());

        public ICommand ConfirmCommand => new DelegateCommand(Confirm);

        public override void Load()
        {
            LoadPeriods();
        }

        private void LoadPeriods()
        {
            // Rows are cleared first, so rows beyond the loaded periods read as 00:00 to 00:00
            // with no alarm.
            Array.Clear(_start, 0, Periods);
            Array.Clear(_end, 0, Periods);
            Array.Clear(_alarm, 0, Periods);
            // Sorted by start time and cut to six. With eight periods, the two that start latest
            // are not shown, and a confirmed save leaves them out of TimePeriods.
            var periods = TimePeriods.OrderBy(p => p.StartTime.TimeOfDay).Take(Periods).ToList();
            for (int i = 0; i < periods.Count; i++)
            {
                _start[i] = periods[i].StartTime.TimeOfDay;
                // The end is taken through AlarmPeriodViewModel.End, the same rule the diary
                // control uses for the end of a period.
                _end[i] = AlarmPeriodViewModel.End(periods[i]);
                // Only Alarm periods set the flag; a period of any other kind comes back as Normal
                // after Confirm.
                _alarm[i] = periods[i].PeriodType == PeriodType.Alarm;
            }
            OnPropertyChanged(string.Empty);
        }

        private void Confirm(object obj)
        {
            // A row is refused when it ends before it starts or after 24:00. For example, 08:00 to
            // 06:00 fails, and one bad row blocks the whole save.
            if (Enumerable.Range(0, Periods).Any(i => _end[i] < _start[i] || _end[i] > TimeSpan.FromDays(1)))
            {
                _viewManager.ShowWarningMessageModal("ERROR", "ERROR_INVALID_FIELD");
                return;
            }
            // Rows whose end equals their start, such as a cleared 00:00 to 00:00 row, pass the
            // check but are left out here. The start is stored on DateTime.MinValue's date, and
            // the end goes through AlarmPeriodViewModel.TimeOfDay.
            TimePeriods = Enumerable.Range(0, Periods).Where(i => _end[i] > _start[i]).Select(i => new TimePeriod
            {
                StartTime = DateTime.MinValue.Add(_start[i]),
                EndTime = AlarmPeriodViewModel.TimeOfDay(_end[i]),
                PeriodType = _alarm[i] ? PeriodType.Alarm : PeriodType.Normal,
            }).ToList();
            // Reached only when every row passed, so a refused save keeps the modal open with the
            // rows as typed.
            _viewManager.CloseModal(this, true);
        }
    }
}
