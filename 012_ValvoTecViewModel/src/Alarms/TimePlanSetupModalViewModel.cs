/*
 * Holds a day's time plan as six periods in three parallel arrays (start, end, alarm flag) and the
 * days it applies to as seven flags indexed by DayOfWeek. Setting TimePeriods copies the given
 * list into the arrays through LoadPeriods, and the named Period and day properties then read and
 * write those arrays. Confirm checks that at least one day is chosen and that no period ends
 * before it starts. It then rebuilds TimePeriods from the non-empty periods and closes the modal
 * with true, so a caller reads TimePeriods and SelectedDays afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using ValvoTec.Core;
using ValvoTec.Core.ViewModel;
using ValvoTec.Model;
using ValvoTec.ViewModel.Commands;

namespace ValvoTec.ViewModel.Alarms
{
    /// <summary>
    /// The time plan of a day: up to six periods, each an alarm period or a normal one, given to
    /// the days checked. A period ends after it starts; an empty one (start equal to end) is left
    /// out.
    /// </summary>
    public class TimePlanSetupModalViewModel : ModalViewModelBase, ITimePlanSetupModalViewModel
    {
        /// <summary>
        /// Sets the size of the three period arrays, and both LoadPeriods and Confirm loop over
        /// exactly this many, so entries past the sixth in a loaded list are ignored.
        /// </summary>
        private const int PeriodCount = 6;
        private readonly TimeSpan[] _starts = new TimeSpan[PeriodCount];
        private readonly TimeSpan[] _ends = new TimeSpan[PeriodCount];
        private readonly bool[] _alarms = new bool[PeriodCount];
        /// <summary>
        /// Indexed by (int)DayOfWeek, Sunday at 0 through Saturday at 6, which matches the order of
        /// the Is…Checked getters above.
        /// </summary>
        private readonly bool[] _days = new bool[7];
        private bool _isTypeSelectorVisible;
        private bool _isEditing;
        private List<TimePeriod> _timePeriods = new List<TimePeriod>();

        public TimePlanSetupModalViewModel(IViewManager viewManager) : base(viewManager)
        {
        }

        public bool IsTypeSelectorVisible { get => _isTypeSelectorVisible; set { _isTypeSelectorVisible = value; OnPropertyChanged(); } }
        public bool IsEditing { get => _isEditing; set { _isEditing = value; OnPropertyChanged(); } }

        public bool IsSundayChecked { get => _days[0]; set => SetDay(DayOfWeek.Sunday, value); }
        public bool IsMondayChecked { get => _days[1]; set => SetDay(DayOfWeek.Monday, value); }
        public bool IsTuesdayChecked { get => _days[2]; set => SetDay(DayOfWeek.Tuesday, value); }
        public bool IsWednesdayChecked { get => _days[3]; set => SetDay(DayOfWeek.Wednesday, value); }
        public bool IsThursdayChecked { get => _days[4]; set => SetDay(DayOfWeek.Thursday, value); }
        public bool IsFridayChecked { get => _days[5]; set => SetDay(DayOfWeek.Friday, value); }
        public bool IsSaturdayChecked { get => _days[6]; set => SetDay(DayOfWeek.Saturday, value); }

        public bool IsAllDaysChecked
        {
            // True only when all seven flags are set; SetDay raises its change each time a single
            // day flips.
            get => _days.All(d => d);
            set
            {
                // Enum.GetValues yields the seven days, so setting this to false clears every day
                // and setting it to true checks every day.
                foreach (DayOfWeek day in Enum.GetValues(typeof(DayOfWeek)))
                    SetDay(day, value);
            }
        }

        public TimeSpan PeriodOneStartTime { get => _starts[0]; set => Set(_starts, 0, value); }
        public TimeSpan PeriodOneEndTime { get => _ends[0]; set => Set(_ends, 0, value); }
        public TimeSpan PeriodTwoStartTime { get => _starts[1]; set => Set(_starts, 1, value); }
        public TimeSpan PeriodTwoEndTime { get => _ends[1]; set => Set(_ends, 1, value); }
        public TimeSpan PeriodThreeStartTime { get => _starts[2]; set => Set(_starts, 2, value); }
        public TimeSpan PeriodThreeEndTime { get => _ends[2]; set => Set(_ends, 2, value); }
        public TimeSpan PeriodFourStartTime { get => _starts[3]; set => Set(_starts, 3, value); }
        public TimeSpan PeriodFourEndTime { get => _ends[3]; set => Set(_ends, 3, value); }
        public TimeSpan PeriodFiveStartTime { get => _starts[4]; set => Set(_starts, 4, value); }
        public TimeSpan PeriodFiveEndTime { get => _ends[4]; set => Set(_ends, 4, value); }
        public TimeSpan PeriodSixStartTime { get => _starts[5]; set => Set(_starts, 5, value); }
        public TimeSpan PeriodSixEndTime { get => _ends[5]; set => Set(_ends, 5, value); }

        public bool IsPeriodOneAlarm { get => _alarms[0]; set => Set(_alarms, 0, value); }
        public bool IsPeriodTwoAlarm { get => _alarms[1]; set => Set(_alarms, 1, value); }
        public bool IsPeriodThreeAlarm { get => _alarms[2]; set => Set(_alarms, 2, value); }
        public bool IsPeriodFourAlarm { get => _alarms[3]; set => Set(_alarms, 3, value); }
        public bool IsPeriodFiveAlarm { get => _alarms[4]; set => Set(_alarms, 4, value); }
        public bool IsPeriodSixAlarm { get => _alarms[5]; set => Set(_alarms, 5, value); }

        /// <summary>
        /// The day the plan was opened for is checked.
        /// </summary>
        public DayOfWeek DayOfWeek { set => SetDay(value, true); }

        public List<DayOfWeek> SelectedDays
        {
            // Lists days in enum order, Sunday first, whatever order they were checked in; for
            // example, Friday and Monday checked gives [Monday, Friday].
            get => Enum.GetValues(typeof(DayOfWeek)).Cast<DayOfWeek>().Where(d => _days[(int)d]).ToList();
            set
            {
                // Replaces rather than adds: days missing from the list are cleared, and a null
                // list clears them all.
                foreach (DayOfWeek day in Enum.GetValues(typeof(DayOfWeek)))
                    SetDay(day, value != null && value.Contains(day));
            }
        }

        public List<TimePeriod> TimePeriods
        {
            get => _timePeriods;
            // A null list becomes an empty one, so LoadPeriods then resets all six periods to
            // zero.
            set { _timePeriods = value ?? new List<TimePeriod>(); OnPropertyChanged(); LoadPeriods(); }
        }

        public ICommand ConfirmCommand => new DelegateCommand(o => Confirm());

        public ICommand LoadPeriodsCommand => new DelegateCommand(o => LoadPeriods());

        private void LoadPeriods()
        {
            for (int i = 0; i < PeriodCount; i++)
            {
                // Positions past the end of the list load as 00:00–00:00 and not alarm, which
                // Confirm then drops as empty.
                var period = i < _timePeriods.Count ? _timePeriods[i] : null;
                // Only the time of day is kept and the date is dropped; for example, 08:30 on any
                // date loads as 08:30.
                _starts[i] = period?.StartTime.TimeOfDay ?? TimeSpan.Zero;
                _ends[i] = period?.EndTime.TimeOfDay ?? TimeSpan.Zero;
                // Any period type other than Alarm loads as an unchecked alarm box.
                _alarms[i] = period != null && period.PeriodType == PeriodType.Alarm;
            }
            // An empty property name tells bindings that every property changed, refreshing all
            // twelve times and six alarm flags at once.
            OnPropertyChanged(string.Empty);
        }

        private void Confirm()
        {
            if (!SelectedDays.Any())
            {
                _viewManager.ShowWarningMessageModal("Warning", "SelectOneDay");
                return;
            }
            // One reversed period rejects the whole plan; for example, 18:00–09:00 is refused, so
            // no period can run past midnight.
            if (Enumerable.Range(0, PeriodCount).Any(i => _ends[i] < _starts[i]))
            {
                _viewManager.ShowWarningMessageModal("Warning", "InvalidPeriod");
                return;
            }
            // Kept periods keep their order but the gaps close up: if only the second and fifth
            // are non-empty, the list has two items. Both ends are placed on today's date.
            _timePeriods = Enumerable.Range(0, PeriodCount).Where(i => _ends[i] > _starts[i]).Select(i => new TimePeriod
            {
                StartTime = DateTime.Today.Add(_starts[i]),
                EndTime = DateTime.Today.Add(_ends[i]),
                PeriodType = _alarms[i] || !IsTypeSelectorVisible ? PeriodType.Alarm : PeriodType.Normal,
            }).ToList();
            // _timePeriods is already replaced here, but no change is raised for TimePeriods, so
            // the caller reads the new list rather than being notified.
            _viewManager.CloseModal(this, true);
        }

        private void SetDay(DayOfWeek day, bool value)
        {
            _days[(int)day] = value;
            // The name is built from the enum, for example "IsMondayChecked", so it must match the
            // property names above for bindings to refresh.
            OnPropertyChanged("Is" + day + "Checked");
            OnPropertyChanged(nameof(IsAllDaysChecked));
        }

        /// <summary>
        /// CallerMemberName fills in the calling property's name, for example PeriodOneStartTime,
        /// so the single notification covers whichever property wrote the slot.
        /// </summary>
        private void Set<T>(T[] values, int index, T value, [CallerMemberName] string propertyName = null)
        {
            values[index] = value;
            OnPropertyChanged(propertyName);
        }
    }
}
