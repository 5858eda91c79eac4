/*
 * Declares the contract for a modal that edits a device's maintenance settings. These span
 * recording options, date and time with daylight saving, NTP and time zone, RS232 serial
 * parameters, self-maintenance, and device type, version and serial number. The active tab is
 * tracked with SelectedIndex and OnTabChanged. Daylight saving start and end are each split into
 * year, month, day, week, weekday and time properties, while SummerDateStart and SummerDateEnd are
 * only read-only DateTime values. ApplyCommand and SaveCommand are separate commands.
 */
using ValvoTec.Model.Devices;
using ValvoTec.Model.DeviceSettings.Enums;
using ValvoTec.Model.Settings;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
namespace ValvoTec.Core.ViewModel
{
    #region Interfaces
    public interface IMaintenanceModalViewModel : IModalViewModel
    {
        Device Device { get; set; }
        string DeviceName { get; set; }
        int NumberOfDevices { get; set; }
        List<VideoSystemType> SupportedVideoSystemTypes { get; set; }
        VideoSystemType VideoSystemType { get; set; }
        int FileDuration { get; set; }
        WriteType WriteMode { get; set; }
        DateFormatOptions DateFormat { get; set; }
        TimeFormatOptions HourFormat { get; set; }
        DateTime SystemTime { get; set; }

        bool IsSummerTimeActive { get; set; }
        bool IsSummerTimeWeekFormat { get; set; }
        /// <summary>
        /// Get-only, unlike IsSummerTimeWeekFormat, so bindings can read it but not set it.
        /// </summary>
        bool IsNotSummerTimeWeekFormat { get; }
        List<int> SummerDateYears { get; }
        List<WeekInMonthType> SummerDateWeeks { get; }
        List<DayOfWeek> SummerDateDaysOfWeek { get; }

        /// <summary>
        /// Get-only; the settable parts of the start date are the year, month, day, week, weekday
        /// and time properties below.
        /// </summary>
        DateTime SummerDateStart { get; }
        int SummerDateStartYear { get; set; }
        MonthType SummerDateStartMonth { get; set; }
        /// <summary>
        /// Get-only list of day choices for the start date; it has no setter, so callers cannot
        /// replace the list itself.
        /// </summary>
        List<int> SummerDateStartDays { get; }
        int SummerDateStartDay { get; set; }
        WeekInMonthType SummerDateStartWeek { get; set; }
        DayOfWeek SummerDateStartDayOfWeek { get; set; }
        TimeSpan SummerDateStartTime { get; set; }

        DateTime SummerDateEnd { get; }
        int SummerDateEndYear { get; set; }
        MonthType SummerDateEndMonth { get; set; }
        List<int> SummerDateEndDays { get; }
        int SummerDateEndDay { get; set; }
        WeekInMonthType SummerDateEndWeek { get; set; }
        DayOfWeek SummerDateEndDayOfWeek { get; set; }
        TimeSpan SummerDateEndTime { get; set; }

        bool IsNTPEnabled { get; set; }
        /// <summary>
        /// A ReadOnlyCollection, so consumers cannot add or remove time zone names through it.
        /// </summary>
        ReadOnlyCollection<string> TimeZones { get; }
        string TimeZone { get; set; }
        string NTPServer { get; set; }
        int NTPPort { get; set; }
        int NTPUpdateInterval { get; set; }

        FunctionType RS232FunctionType { get; set; }
        AddressBitType RS2323DatabitType { get; set; }
        StopbitType RS232StopbitType { get; set; }
        TransmissionRateType RS232BaudRateType { get; set; }
        ParityType RS232ParityType { get; set; }

        DaysSelectionType SelfMaintenanceDaysSelectionType { get; set; }
        int SelfMaintenanceHour { get; set; }
        bool SelfMaintenanceDeletionEnabled { get; set; }
        int SelfMaintenanceDeletionDaysAgo { get; set; }
        string DeviceType { get; set; }
        string DeviceSoftwareVersion { get; set; }
        string DeviceSerialNumber { get; set; }
        bool IsClockType24 { get; }

        /// <summary>
        /// Tab index read together with the get-only IsSelectedTabEnabled and IsNotVersionTab
        /// flags.
        /// </summary>
        int SelectedIndex { get; set; }
        bool IsSelectedTabEnabled { get; }
        bool IsNotVersionTab { get; }

        ICommand SynchronizeDeviceTimeCommand { get; }
        ICommand RestartDeviceCommand { get; }
        ICommand ApplyCommand { get; }
        ICommand SaveCommand { get; }
        ICommand OnTabChanged { get; }


    }
    #endregion
}
