/*
 * Modal view model contract for editing a recording time plan. It holds day-of-week check flags
 * and six fixed periods, each with a start and end TimeSpan and an alarm flag, plus a TimePeriod
 * list. Confirm and load-periods commands act on this state.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using ValvoTec.Core.Enums;
using ValvoTec.Model;

namespace ValvoTec.Core.ViewModel
{
    public interface IRecordingTimePlanViewModel : IModalViewModel
    {
        bool IsTypeSelectorVisible { get; set; }
        bool IsEditing { get; set; }
        bool IsSundayChecked { get; set; }
        bool IsMondayChecked { get; set; }
        bool IsTuesdayChecked { get; set; }
        bool IsWednesdayChecked { get; set; }
        bool IsThursdayChecked { get; set; }
        bool IsFridayChecked { get; set; }
        bool IsSaturdayChecked { get; set; }
        bool IsAllDaysChecked { get; set; }

        /// <summary>
        /// Write-only: callers can assign a day but cannot read it back through this interface.
        /// SelectedDays is the readable list.
        /// </summary>
        DayOfWeekAndHoliday DayOfWeek { set; }
        List<DayOfWeekAndHoliday> SelectedDays { get; set; }

        /// <summary>
        /// The six periods are spelled out as separate start and end pairs rather than a
        /// collection, so adding a period means new members here and in every implementation.
        /// </summary>
        TimeSpan PeriodOneStartTime { get; set; }
        TimeSpan PeriodOneEndTime { get; set; }
        TimeSpan PeriodTwoStartTime { get; set; }
        TimeSpan PeriodTwoEndTime { get; set; }
        TimeSpan PeriodThreeStartTime { get; set; }
        TimeSpan PeriodThreeEndTime { get; set; }
        TimeSpan PeriodFourStartTime { get; set; }
        TimeSpan PeriodFourEndTime { get; set; }
        TimeSpan PeriodFiveStartTime { get; set; }
        TimeSpan PeriodFiveEndTime { get; set; }
        TimeSpan PeriodSixStartTime { get; set; }
        TimeSpan PeriodSixEndTime { get; set; }
        bool IsPeriodOneAlarm { get; set; }
        bool IsPeriodTwoAlarm { get; set; }
        bool IsPeriodThreeAlarm { get; set; }
        bool IsPeriodFourAlarm { get; set; }
        bool IsPeriodFiveAlarm { get; set; }
        bool IsPeriodSixAlarm { get; set; }
        /// <summary>
        /// TimePeriods is a list alongside the six fixed pairs, so the interface holds the same
        /// periods in two shapes.
        /// </summary>
        List<TimePeriod> TimePeriods { get; set; }

        ICommand ConfirmCommand { get; }
        ICommand LoadPeriodsCommand { get; }
    }
}
