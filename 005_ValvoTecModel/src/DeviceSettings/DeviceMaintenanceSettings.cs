using ValvoTec.Model.DeviceSettings.Enums;
using ValvoTec.Model.Settings;
using System;
using System.Collections.Generic;


namespace ValvoTec.Model.DeviceSettings
{
    /// <summary>
    /// The summer time start and end are given in two ways. IsSummerTimeWeekFormat picks the week,
    /// weekday and month fields over the day and month fields.
    /// </summary>
    public class DeviceMaintenanceSettings : BaseDeviceSettings
    {
        #region DeviceInfo

        /// <summary>
        /// Device name
        /// </summary>
        public string DeviceName { get; set; }

        /// <summary>
        /// Amount of devices available in the Remote Device
        /// </summary>
        public int NumberOfDevices { get; set; }

        /// <summary>
        /// List of Supported Video Systems
        /// </summary>
        public List<VideoSystemType> SupportedVideoSystemTypes { get; set; }

        /// <summary>
        /// Defines the Video System of the device
        /// </summary>
        public VideoSystemType VideoSystemType { get; set; }

        public int FileDuration { get; set; }

        public WriteType WriteMode { get; set; }

        public DateFormatOptions DateFormat { get; set; }

        public TimeFormatOptions HourFormat { get; set; }

        public DateTime SystemTime { get; set; }

        #endregion

        #region DateTime

        public bool IsSummerTimeActive { get; set; }

        public bool IsSummerTimeWeekFormat { get; set; }

        /// <summary>
        /// Used with month and day when the week format is off.
        /// </summary>
        public int SummerDateStartYear { get; set; }

        public MonthType SummerDateStartMonth { get; set; }

        public int SummerDateStartDay { get; set; }

        /// <summary>
        /// Used with weekday and month when the week format is on.
        /// </summary>
        public WeekInMonthType SummerDateStartWeek { get; set; }

        public DayOfWeek SummerDateStartDayOfWeek { get; set; }

        public TimeSpan SummerDateStartTime { get; set; }

        public int SummerDateEndYear { get; set; }

        public MonthType SummerDateEndMonth { get; set; }

        public int SummerDateEndDay { get; set; }

        public WeekInMonthType SummerDateEndWeek { get; set; }

        public DayOfWeek SummerDateEndDayOfWeek { get; set; }

        public TimeSpan SummerDateEndTime { get; set; }

        /// <summary>
        /// Defines if the Device NTP service is active or not
        /// </summary>
        public bool IsNTPEnabled { get; set; }

        /// <summary>
        /// Time Zone
        /// </summary>
        public string TimeZone { get; set; }

        /// <summary>
        /// NTP Server's address
        /// </summary>
        public string NTPServer { get; set; }

        /// <summary>
        /// Port in number format
        /// </summary>
        public int NTPPort { get; set; }

        /// <summary>
        /// Interval in number format
        /// </summary>
        public int NTPUpdateInterval { get; set; }
        #endregion

        #region Serial Port configurations

        /// <summary>
        /// COM Port behavior
        /// </summary>
        public FunctionType RS232FunctionType { get; set; }

        /// <summary>
        /// The data bit count reuses AddressBitType, the same enum used for AddressBit in PTZ
        /// control.
        /// </summary>
        public AddressBitType RS2323DatabitType { get; set; }

        /// <summary>
        /// Stop bit config
        /// </summary>
        public StopbitType RS232StopbitType { get; set; }

        /// <summary>
        /// Baud Rate config
        /// </summary>
        public TransmissionRateType RS232BaudRateType { get; set; }

        /// <summary>
        /// COM Port parity config
        /// </summary>
        public ParityType RS232ParityType { get; set; }
        #endregion

        #region Automatic Maintenance

        /// <summary>
        /// Runs at SelfMaintenanceHour on the days chosen by this selection type.
        /// </summary>
        public DaysSelectionType SelfMaintenanceDaysSelectionType { get; set; }

        /// <summary>
        /// Hour in number format
        /// </summary>
        public int SelfMaintenanceHour { get; set; }

        /// <summary>
        /// Amount of Days of logs to be deleted
        /// </summary>
        public int SelfMaintenanceDeletionDaysAgo { get; set; }

        #endregion

        #region Device Info

        public string DeviceType { get; set; }

        /// <summary>
        /// Software Version of the Device
        /// </summary>
        public string DeviceSoftwareVersion { get; set; }

        /// <summary>
        /// Serial Number of the Device
        /// </summary>
        public string DeviceSerialNumber { get; set; }

        #endregion
    }
}
