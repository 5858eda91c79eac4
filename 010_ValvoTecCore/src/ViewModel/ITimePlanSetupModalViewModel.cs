using System;
using System.Collections.Generic;
using ValvoTec.Model;
using System.Windows.Input;

namespace ValvoTec.Core.ViewModel
{
    /// <summary>
    /// Time Plan Setup View Model Interface
    /// </summary>
    public interface ITimePlanSetupModalViewModel : IModalViewModel,
        IViewModelBase

    {
        #region Properties
        /// <summary>
        /// Shows or hides the type selector in the time plan setup.
        /// </summary>
        bool IsTypeSelectorVisible { get; set; }

        /// <summary>
        /// Editing mode
        /// </summary>
        bool IsEditing { get; set; }

        #region Days
        /// <summary>
        /// Is Sunday checked
        /// </summary>
        bool IsSundayChecked { get; set; }
        /// <summary>
        /// Is Monday checked
        /// </summary>
        bool IsMondayChecked { get; set; }
        /// <summary>
        /// Is Tuesday checked
        /// </summary>
        bool IsTuesdayChecked { get; set; }
        /// <summary>
        /// Is Wednesday checked
        /// </summary>
        bool IsWednesdayChecked { get; set; }
        /// <summary>
        /// Is Thursday checked
        /// </summary>
        bool IsThursdayChecked { get; set; }
        /// <summary>
        /// Is Friday checked
        /// </summary>
        bool IsFridayChecked { get; set; }
        /// <summary>
        /// Is Saturday checked
        /// </summary>
        bool IsSaturdayChecked { get; set; }
        /// <summary>
        /// Is All days checked
        /// </summary>
        bool IsAllDaysChecked { get; set; }
        #endregion



        #region Periods
        /// <summary>
        /// Period One - Start Time
        /// </summary>
        TimeSpan PeriodOneStartTime { get; set; }
        /// <summary>
        /// Period One - End Time 
        /// </summary>
        TimeSpan PeriodOneEndTime { get; set; }
        /// <summary>
        /// Period Two - Start Time
        /// </summary>
        TimeSpan PeriodTwoStartTime { get; set; }
        /// <summary>
        /// Period Two - End Time 
        /// </summary>
        TimeSpan PeriodTwoEndTime { get; set; }
        /// <summary>
        /// Period Three - Start Time
        /// </summary>
        TimeSpan PeriodThreeStartTime { get; set; }
        /// <summary>
        /// Period Three - End Time 
        /// </summary>
        TimeSpan PeriodThreeEndTime { get; set; }
        /// <summary>
        /// Period Four - Start Time
        /// </summary>
        TimeSpan PeriodFourStartTime { get; set; }
        /// <summary>
        /// Period Four - End Time 
        /// </summary>
        TimeSpan PeriodFourEndTime { get; set; }
        /// <summary>
        /// Period Five - Start Time
        /// </summary>
        TimeSpan PeriodFiveStartTime { get; set; }
        /// <summary>
        /// Period Five - End Time 
        /// </summary>
        TimeSpan PeriodFiveEndTime { get; set; }
        /// <summary>
        /// Period Six - Start Time
        /// </summary>
        TimeSpan PeriodSixStartTime { get; set; }
        /// <summary>
        /// Period Six - End Time 
        /// </summary>
        TimeSpan PeriodSixEndTime { get; set; }
        #endregion

        #region Alarms
        /// <summary>
        /// Alarm - Period One
        /// </summary>
        bool IsPeriodOneAlarm { get; set; }
        /// <summary>
        /// Alarm - Period Two
        /// </summary>
        bool IsPeriodTwoAlarm { get; set; }
        /// <summary>
        /// Alarm - Period Three
        /// </summary>
        bool IsPeriodThreeAlarm { get; set; }
        /// <summary>
        /// Alarm - Period Four
        /// </summary>
        bool IsPeriodFourAlarm { get; set; }
        /// <summary>
        /// Alarm - Period Five
        /// </summary>
        bool IsPeriodFiveAlarm { get; set; }
        /// <summary>
        /// Alarm - Period Six
        /// </summary>
        bool IsPeriodSixAlarm { get; set; }
        #endregion

        #region Others
        /// <summary>
        /// Set day of the week 
        /// </summary>
        DayOfWeek DayOfWeek { set; }
        /// <summary>
        /// Days of the week that users selected 
        /// </summary>
        List<DayOfWeek> SelectedDays { get; set; }
        /// <summary>
        /// Time Periods
        /// </summary>
        List<TimePeriod> TimePeriods { get; set; }
        #endregion
        #endregion

        #region Commands
        /// <summary>
        /// Confirm command
        /// </summary>
        ICommand ConfirmCommand { get; }
        /// <summary>
        /// Load Periods
        /// </summary>
        ICommand LoadPeriodsCommand { get; }
        #endregion
    }
}
