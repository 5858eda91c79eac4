/*
 * Shows and edits device-wide maintenance settings one tab at a time, through
 * DeviceMaintenanceSettings objects from the device settings service. LoadTab reads the tab named
 * by SelectedIndex and copies only that tab's fields. SaveTab builds an object from every field
 * and sends it to the selected tab's setter; the version tab is never written. Summer time start
 * and end are edited as separate year, month, day and time parts, with clamping helpers that keep
 * the derived dates and day lists valid.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using ValvoTec.Core;
using ValvoTec.Core.Service;
using ValvoTec.Core.Utils;
using ValvoTec.Core.ViewModel;
using ValvoTec.Model.Devices;
using ValvoTec.Model.DeviceSettings;
using ValvoTec.Model.DeviceSettings.Enums;
using ValvoTec.Model.Settings;
using ValvoTec.ViewModel.Commands;

namespace ValvoTec.ViewModel.DeviceSettings
{
    /// <summary>
    /// The device's maintenance modal: one tab at a time (general, date and time, RS232, self
    /// maintenance, version) read when it is shown and written by Apply or Save.
    /// </summary>
    public class MaintenanceModalViewModel : BaseDeviceSettings, IMaintenanceModalViewModel
    {
        /// <summary>
        /// Values of SelectedIndex. Any index other than 0..3 is handled as the version tab by
        /// Read, LoadTab and SaveTab.
        /// </summary>
        public const int GeneralTab = 0, HourDateTab = 1, Rs232Tab = 2, SelfMaintenanceTab = 3, VersionTab = 4;
        private readonly IDeviceSettingsService _deviceSettingsService;
        private int _selectedIndex;

        public MaintenanceModalViewModel(IViewManager viewManager, IDeviceSettingsService deviceSettingsService) : base(viewManager, deviceSettingsService)
        {
            _deviceSettingsService = deviceSettingsService;
        }

        // Fields are plain properties: a tab read raises one change for all of them.
        public string DeviceName { get; set; }
        public int NumberOfDevices { get; set; }
        public List<VideoSystemType> SupportedVideoSystemTypes { get; set; }
        public VideoSystemType VideoSystemType { get; set; }
        public int FileDuration { get; set; }
        public WriteType WriteMode { get; set; }
        public DateFormatOptions DateFormat { get; set; }
        public TimeFormatOptions HourFormat { get; set; }
        public DateTime SystemTime { get; set; }
        public bool IsSummerTimeActive { get; set; }
        public bool IsSummerTimeWeekFormat { get; set; }
        /// <summary>
        /// Inverse of IsSummerTimeWeekFormat, recomputed on every read.
        /// </summary>
        public bool IsNotSummerTimeWeekFormat => !IsSummerTimeWeekFormat;
        /// <summary>
        /// Twelve years starting from last year: with current year Y it offers Y-1 through Y+10.
        /// </summary>
        public List<int> SummerDateYears => Enumerable.Range(DateTime.Today.Year - 1, 12).ToList();
        public List<WeekInMonthType> SummerDateWeeks => Enum.GetValues(typeof(WeekInMonthType)).Cast<WeekInMonthType>().ToList();
        public List<DayOfWeek> SummerDateDaysOfWeek => Enum.GetValues(typeof(DayOfWeek)).Cast<DayOfWeek>().ToList();
        /// <summary>
        /// Date clamps the parts before adding the time of day. An impossible day, such as 31 in
        /// month 2 of a non-leap year, becomes day 28 instead of throwing.
        /// </summary>
        public DateTime SummerDateStart => Date(SummerDateStartYear, SummerDateStartMonth, SummerDateStartDay) + SummerDateStartTime;
        public int SummerDateStartYear { get; set; }
        public MonthType SummerDateStartMonth { get; set; }
        /// <summary>
        /// Day choices for the chosen start month, for example 1..30 for month 4, recomputed on
        /// each read.
        /// </summary>
        public List<int> SummerDateStartDays => Days(SummerDateStartYear, SummerDateStartMonth);
        public int SummerDateStartDay { get; set; }
        public WeekInMonthType SummerDateStartWeek { get; set; }
        public DayOfWeek SummerDateStartDayOfWeek { get; set; }
        public TimeSpan SummerDateStartTime { get; set; }
        public DateTime SummerDateEnd => Date(SummerDateEndYear, SummerDateEndMonth, SummerDateEndDay) + SummerDateEndTime;
        public int SummerDateEndYear { get; set; }
        public MonthType SummerDateEndMonth { get; set; }
        public List<int> SummerDateEndDays => Days(SummerDateEndYear, SummerDateEndMonth);
        public int SummerDateEndDay { get; set; }
        public WeekInMonthType SummerDateEndWeek { get; set; }
        public DayOfWeek SummerDateEndDayOfWeek { get; set; }
        public TimeSpan SummerDateEndTime { get; set; }
        public bool IsNTPEnabled { get; set; }
        public ReadOnlyCollection<string> TimeZones => DateTimeUtils.TimezoneList.AsReadOnly();
        public string TimeZone { get; set; }
        public string NTPServer { get; set; }
        public int NTPPort { get; set; }
        public int NTPUpdateInterval { get; set; }
        public FunctionType RS232FunctionType { get; set; }
        public AddressBitType RS2323DatabitType { get; set; }
        public StopbitType RS232StopbitType { get; set; }
        public TransmissionRateType RS232BaudRateType { get; set; }
        public ParityType RS232ParityType { get; set; }
        public DaysSelectionType SelfMaintenanceDaysSelectionType { get; set; }
        public int SelfMaintenanceHour { get; set; }
        /// <summary>
        /// Not read from the device directly. LoadTab sets it when SelfMaintenanceDeletionDaysAgo
        /// is above 0, and when it is off SaveTab sends 0 days.
        /// </summary>
        public bool SelfMaintenanceDeletionEnabled { get; set; }
        public int SelfMaintenanceDeletionDaysAgo { get; set; }
        public string DeviceType { get; set; }
        public string DeviceSoftwareVersion { get; set; }
        public string DeviceSerialNumber { get; set; }
        public bool IsClockType24 => _viewManager.IsClockType24;

        /// <summary>
        /// The setter refreshes every binding but reads nothing. OnTabChanged runs LoadTab to fetch
        /// the new tab.
        /// </summary>
        public int SelectedIndex
        {
            get { return _selectedIndex; }
            set
            {
                _selectedIndex = value;
                OnPropertyChanged(string.Empty);
            }
        }

        public bool IsSelectedTabEnabled => !IsUnsupported;
        /// <summary>
        /// False only on the version tab, which is the one tab SaveTab never writes.
        /// </summary>
        public bool IsNotVersionTab => SelectedIndex != VersionTab;

        /// <summary>
        /// After the service syncs the device clock, the current tab is re-read so SystemTime and
        /// the other shown fields match the device.
        /// </summary>
        public ICommand SynchronizeDeviceTimeCommand => new DelegateCommand(o => { _deviceSettingsService.SynchronizeDeviceTime(Device); LoadTab(); });
        /// <summary>
        /// Reboots only after the user confirms. A false result from RebootDevice shows a warning,
        /// and a cancel does nothing.
        /// </summary>
        public ICommand RestartDeviceCommand => new DelegateCommand(o => _viewManager.ShowConfirmationModal("WARNING", "RebootDeviceConfirmation", ok =>
        {
            if (ok && !_deviceSettingsService.RebootDevice(Device))
                _viewManager.ShowWarningMessageModal("ErrorTitle", "Settings_Failed_To_Save_In_Device");
        }));
        /// <summary>
        /// Apply and Save both run SaveTab and differ only in the flag passed to ReportSave.
        /// </summary>
        public ICommand ApplyCommand => new DelegateCommand(o => ReportSave(SaveTab(), false));
        public ICommand SaveCommand => new DelegateCommand(o => ReportSave(SaveTab(), true));
        public ICommand OnTabChanged => new DelegateCommand(o => LoadTab());

        /// <summary>
        /// Clamps year to 1..9999, month to 1..12 and day to the month's length, so the DateTime
        /// constructor always gets valid parts; (int)month is used as a 1-based month number. In a
        /// leap year, month 2 with day 30 gives day 29, and day 0 gives day 1.
        /// </summary>
        private static DateTime Date(int year, MonthType month, int day)
        {
            year = Math.Max(1, Math.Min(9999, year));
            int m = Math.Max(1, Math.Min(12, (int)month));
            return new DateTime(year, m, Math.Max(1, Math.Min(DateTime.DaysInMonth(year, m), day)));
        }

        /// <summary>
        /// Uses the same clamping as Date and returns 1 through the month's day count, such as
        /// 1..29 for month 2 of a leap year.
        /// </summary>
        private static List<int> Days(int year, MonthType month) => Enumerable.Range(1, DateTime.DaysInMonth(Math.Max(1, Math.Min(9999, year)), Math.Max(1, Math.Min(12, (int)month)))).ToList();

        /// <summary>
        /// Loads the tab SelectedIndex names: the general tab unless the index was set earlier.
        /// </summary>
        public override void Load()
        {
            base.Load();
            LoadTab();
        }

        /// <summary>
        /// One getter per tab, with the version tab and any other index falling to the default
        /// branch.
        /// </summary>
        private DeviceMaintenanceSettings Read()
        {
            switch (SelectedIndex)
            {
                case GeneralTab: return _deviceSettingsService.GetLocalConfigurationSettings(Device);
                case HourDateTab: return _deviceSettingsService.GetHourDateSettings(Device);
                case Rs232Tab: return _deviceSettingsService.GetRs232Settings(Device);
                case SelfMaintenanceTab: return _deviceSettingsService.GetSelfMaintenanceSettings(Device);
                default: return _deviceSettingsService.GetVersionSettings(Device);
            }
        }

        /// <summary>
        /// Reads the selected tab; a device without it leaves the tab disabled (IsUnsupported).
        /// </summary>
        private void LoadTab()
        {
            // A null result, or IsValid false, marks the tab unsupported and copies nothing, so
            // the fields keep their earlier values.
            var s = Read();
            IsUnsupported = s == null || !s.IsValid;
            if (!IsUnsupported)
            {
                // Only the selected tab's fields are copied. Fields of other tabs keep what they
                // held from earlier loads, or their defaults if never loaded.
                switch (SelectedIndex)
                {
                    case GeneralTab:
                        DeviceName = s.DeviceName; NumberOfDevices = s.NumberOfDevices; SupportedVideoSystemTypes = s.SupportedVideoSystemTypes;
                        VideoSystemType = s.VideoSystemType; FileDuration = s.FileDuration; WriteMode = s.WriteMode;
                        break;
                    case HourDateTab:
                        DateFormat = s.DateFormat; HourFormat = s.HourFormat; SystemTime = s.SystemTime;
                        IsSummerTimeActive = s.IsSummerTimeActive; IsSummerTimeWeekFormat = s.IsSummerTimeWeekFormat;
                        SummerDateStartYear = s.SummerDateStartYear; SummerDateStartMonth = s.SummerDateStartMonth; SummerDateStartDay = s.SummerDateStartDay;
                        SummerDateStartWeek = s.SummerDateStartWeek; SummerDateStartDayOfWeek = s.SummerDateStartDayOfWeek; SummerDateStartTime = s.SummerDateStartTime;
                        SummerDateEndYear = s.SummerDateEndYear; SummerDateEndMonth = s.SummerDateEndMonth; SummerDateEndDay = s.SummerDateEndDay;
                        SummerDateEndWeek = s.SummerDateEndWeek; SummerDateEndDayOfWeek = s.SummerDateEndDayOfWeek; SummerDateEndTime = s.SummerDateEndTime;
                        IsNTPEnabled = s.IsNTPEnabled; TimeZone = s.TimeZone; NTPServer = s.NTPServer; NTPPort = s.NTPPort; NTPUpdateInterval = s.NTPUpdateInterval;
                        break;
                    case Rs232Tab:
                        RS232FunctionType = s.RS232FunctionType; RS2323DatabitType = s.RS2323DatabitType; RS232StopbitType = s.RS232StopbitType;
                        RS232BaudRateType = s.RS232BaudRateType; RS232ParityType = s.RS232ParityType;
                        break;
                    case SelfMaintenanceTab:
                        SelfMaintenanceDaysSelectionType = s.SelfMaintenanceDaysSelectionType; SelfMaintenanceHour = s.SelfMaintenanceHour;
                        // The switch is derived from the day count: 0 reads as off, while 7, for
                        // example, reads as on with 7 days.
                        SelfMaintenanceDeletionDaysAgo = s.SelfMaintenanceDeletionDaysAgo; SelfMaintenanceDeletionEnabled = s.SelfMaintenanceDeletionDaysAgo > 0;
                        break;
                    default:
                        DeviceType = s.DeviceType; DeviceSoftwareVersion = s.DeviceSoftwareVersion; DeviceSerialNumber = s.DeviceSerialNumber;
                        break;
                }
            }
            // One change for every property also refreshes the derived summer time dates, the day
            // lists and IsSelectedTabEnabled.
            OnPropertyChanged(string.Empty);
        }

        private bool SaveTab()
        {
            // Carries every field of every tab, whichever tab is selected, and fields of tabs not
            // yet loaded hold their default values. With deletion off, 0 days is sent whatever the
            // number field shows.
            var s = new DeviceMaintenanceSettings
            {
                DeviceName = DeviceName, NumberOfDevices = NumberOfDevices, SupportedVideoSystemTypes = SupportedVideoSystemTypes,
                VideoSystemType = VideoSystemType, FileDuration = FileDuration, WriteMode = WriteMode,
                DateFormat = DateFormat, HourFormat = HourFormat, SystemTime = SystemTime,
                IsSummerTimeActive = IsSummerTimeActive, IsSummerTimeWeekFormat = IsSummerTimeWeekFormat,
                SummerDateStartYear = SummerDateStartYear, SummerDateStartMonth = SummerDateStartMonth, SummerDateStartDay = SummerDateStartDay,
                SummerDateStartWeek = SummerDateStartWeek, SummerDateStartDayOfWeek = SummerDateStartDayOfWeek, SummerDateStartTime = SummerDateStartTime,
                SummerDateEndYear = SummerDateEndYear, SummerDateEndMonth = SummerDateEndMonth, SummerDateEndDay = SummerDateEndDay,
                SummerDateEndWeek = SummerDateEndWeek, SummerDateEndDayOfWeek = SummerDateEndDayOfWeek, SummerDateEndTime = SummerDateEndTime,
                IsNTPEnabled = IsNTPEnabled, TimeZone = TimeZone, NTPServer = NTPServer, NTPPort = NTPPort, NTPUpdateInterval = NTPUpdateInterval,
                RS232FunctionType = RS232FunctionType, RS2323DatabitType = RS2323DatabitType, RS232StopbitType = RS232StopbitType,
                RS232BaudRateType = RS232BaudRateType, RS232ParityType = RS232ParityType,
                SelfMaintenanceDaysSelectionType = SelfMaintenanceDaysSelectionType, SelfMaintenanceHour = SelfMaintenanceHour,
                SelfMaintenanceDeletionDaysAgo = SelfMaintenanceDeletionEnabled ? SelfMaintenanceDeletionDaysAgo : 0,
            };
            // Only the selected tab's setter is called. The version tab and any other index write
            // nothing and report success.
            switch (SelectedIndex)
            {
                case GeneralTab: return _deviceSettingsService.SetLocalConfigurationSettings(Device, s);
                case HourDateTab: return _deviceSettingsService.SetHourDateSettings(Device, s);
                case Rs232Tab: return _deviceSettingsService.SetRs232Settings(Device, s);
                case SelfMaintenanceTab: return _deviceSettingsService.SetSelfMaintenanceSettings(Device, s);
                default: return true;
            }
        }
    }
}
