/*
 * Drives a two-tab storage modal for one device. The local tab reads the disk list and runs format
 * and mode changes on one disk; each change is confirmed, reported and followed by a fresh read.
 * The remote tab loads the FTP server fields and recording schedules and writes them back on Apply
 * or Save. LoadTab reads only the tab in SelectedIndex, so the view calls OnTabChanged after
 * switching tabs. The period properties edit the schedule for the channel and weekday chosen in
 * ChannelNumber and PeriodDayOfWeek, working through Period directly on the loaded schedule
 * objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using ValvoTec.Core;
using ValvoTec.Core.Service;
using ValvoTec.Core.ViewModel;
using ValvoTec.Model;
using ValvoTec.Model.DeviceSettings;
using ValvoTec.ViewModel.Commands;

namespace ValvoTec.ViewModel.DeviceSettings
{
    /// <summary>
    /// The device's storage: its local disks (format, read-write, read-only) and the remote (FTP)
    /// storage with its per-channel schedules.
    /// </summary>
    public class DiskModalViewModel : BaseDeviceSettings, IDiskModalViewModel
    {
        /// <summary>
        /// Tab indices compared against SelectedIndex.
        /// </summary>
        public const int LocalStorageTab = 0, RemoteStorageTab = 1;
        private readonly IDeviceSettingsService _deviceSettingsService;
        private int _selectedIndex;
        private int _channelNumber;
        private DayOfWeek _periodDayOfWeek;
        private DiskInfo _selectedDisk;

        public DiskModalViewModel(IViewManager viewManager, IDeviceSettingsService deviceSettingsService) : base(viewManager, deviceSettingsService)
        {
            _deviceSettingsService = deviceSettingsService;
        }

        public List<DiskInfo> DiskInfoList { get; set; }
        public bool RemoteStorageActive { get; set; }
        public string IpAddress { get; set; }
        public int Port { get; set; }
        public string User { get; set; }
        public string Password { get; set; }
        public bool IsAnonymousLogin { get; set; }
        public string RemotePath { get; set; }
        public int FileSize { get; set; }
        public int UploadInterval { get; set; }
        public List<List<Schedule>> RecordingSchedules { get; set; }

        /// <summary>
        /// The disk the disk commands act on (the command parameter, else this).
        /// </summary>
        public DiskInfo SelectedDisk
        {
            get => _selectedDisk;
            set { _selectedDisk = value; OnPropertyChanged(string.Empty); }
        }

        /// <summary>
        /// Channel choices are indices into RecordingSchedules, starting at zero: four schedules
        /// give 0, 1, 2 and 3. With no remote read the list is empty.
        /// </summary>
        public List<int> ChannelNumberList => Enumerable.Range(0, RecordingSchedules?.Count ?? 0).ToList();

        public int ChannelNumber
        {
            get { return _channelNumber; }
            set { _channelNumber = value; OnPropertyChanged(string.Empty); }
        }

        public DayOfWeek PeriodDayOfWeek
        {
            get { return _periodDayOfWeek; }
            set { _periodDayOfWeek = value; OnPropertyChanged(string.Empty); }
        }

        private TimePeriod Period(int index)
        {
            // Finds the chosen weekday in the chosen channel's schedule. The day's period list
            // then grows until the index exists: asking for index 1 on a day holding one period
            // appends an empty period for that weekday, so even a getter can change the schedule.
            var day = RecordingSchedules?.ElementAtOrDefault(ChannelNumber)?.FirstOrDefault(s => s.DayOfWeek == PeriodDayOfWeek);
            // A channel index past the list, or a weekday without a schedule, yields a new
            // TimePeriod that is not stored anywhere.
            if (day == null) return new TimePeriod();
            while (day.TimePeriods.Count <= index) day.TimePeriods.Add(new TimePeriod { DayOfWeek = PeriodDayOfWeek });
            return day.TimePeriods[index];
        }

        private void SetType(int index, PeriodType type, bool value)
        {
            var period = Period(index);
            // Each period type is a flag. Clearing Motion from Alarm|Motion leaves Alarm, and
            // setting it again restores both.
            period.PeriodType = value ? period.PeriodType | type : period.PeriodType & ~type;
        }

        /// <summary>
        /// Only the time of day matters: 08:30 is stored as 08:30 on the first date DateTime
        /// allows, and TimeOfDay reads 08:30 back.
        /// </summary>
        private static DateTime Time(TimeSpan value) => DateTime.MinValue.Add(value);

        /// <summary>
        /// The view offers two periods per day; the Period1 and Period2 properties map to period
        /// indices 0 and 1 of the chosen day.
        /// </summary>
        public TimeSpan Period1StartDate { get => Period(0).StartTime.TimeOfDay; set => Period(0).StartTime = Time(value); }
        public TimeSpan Period1EndDate { get => Period(0).EndTime.TimeOfDay; set => Period(0).EndTime = Time(value); }
        public bool Period1IsAlarmRecordingEnabled { get => Period(0).PeriodType.HasFlag(PeriodType.Alarm); set => SetType(0, PeriodType.Alarm, value); }
        public bool Period1IsMotionRecordingEnabled { get => Period(0).PeriodType.HasFlag(PeriodType.Motion); set => SetType(0, PeriodType.Motion, value); }
        public bool Period1IsRegularRecordingEnabled { get => Period(0).PeriodType.HasFlag(PeriodType.Normal); set => SetType(0, PeriodType.Normal, value); }
        public TimeSpan Period2StartDate { get => Period(1).StartTime.TimeOfDay; set => Period(1).StartTime = Time(value); }
        public TimeSpan Period2EndDate { get => Period(1).EndTime.TimeOfDay; set => Period(1).EndTime = Time(value); }
        public bool Period2IsAlarmRecordingEnabled { get => Period(1).PeriodType.HasFlag(PeriodType.Alarm); set => SetType(1, PeriodType.Alarm, value); }
        public bool Period2IsMotionRecordingEnabled { get => Period(1).PeriodType.HasFlag(PeriodType.Motion); set => SetType(1, PeriodType.Motion, value); }
        public bool Period2IsRegularRecordingEnabled { get => Period(1).PeriodType.HasFlag(PeriodType.Normal); set => SetType(1, PeriodType.Normal, value); }

        public int SelectedIndex
        {
            get { return _selectedIndex; }
            set { _selectedIndex = value; OnPropertyChanged(string.Empty); }
        }

        /// <summary>
        /// Setting false does nothing; this property can only switch to the local tab.
        /// </summary>
        public bool IsLocalStorageTab { get => SelectedIndex == LocalStorageTab; set { if (value) SelectedIndex = LocalStorageTab; } }
        public bool IsRemoteStorageTabEnabled { get; set; }
        public bool IsSelectedTabEnabled => !IsUnsupported;
        public bool IsNotLocalDiskTabSelected => SelectedIndex != LocalStorageTab;

        public ICommand FormatDiskCommand => new DelegateCommand(o => DiskAction(o, _deviceSettingsService.FormatDisk));
        public ICommand SetDiskReadWriteModeCommand => new DelegateCommand(o => DiskAction(o, _deviceSettingsService.SetDiskReadWriteMode));
        public ICommand SetDiskReadOnlyModeCommand => new DelegateCommand(o => DiskAction(o, _deviceSettingsService.SetDiskReadOnlyMode));
        public ICommand ApplyCommand => new DelegateCommand(o => Save(false));
        public ICommand SaveCommand => new DelegateCommand(o => Save(true));
        public ICommand OnTabChanged => new DelegateCommand(o => LoadTab());

        public override void Load()
        {
            base.Load();
            LoadTab();
        }

        private void LoadTab()
        {
            if (SelectedIndex == LocalStorageTab)
            {
                var local = _deviceSettingsService.GetLocalDiskSettings(Device);
                IsUnsupported = local == null || !local.IsValid;
                DiskInfoList = local?.DiskInfoList ?? new List<DiskInfo>();
                // The first disk is preselected so the disk commands have a target.
                SelectedDisk = DiskInfoList.FirstOrDefault();
            }
            else
            {
                var remote = _deviceSettingsService.GetRemoteDiskSettings(Device);
                IsUnsupported = remote == null || !remote.IsValid;
                // The remote fields are assigned only from a valid read, so a failed read leaves
                // the previously loaded values in place.
                IsRemoteStorageTabEnabled = !IsUnsupported;
                if (!IsUnsupported)
                {
                    RemoteStorageActive = remote.RemoteStorageActive; IpAddress = remote.IpAddress; Port = remote.Port; User = remote.User;
                    Password = remote.Password; IsAnonymousLogin = remote.IsAnonymousLogin; RemotePath = remote.RemotePath;
                    FileSize = remote.FileSize; UploadInterval = remote.UploadInterval; RecordingSchedules = remote.RecordingSchedules;
                }
            }
            OnPropertyChanged(string.Empty);
        }

        private void DiskAction(object parameter, Func<Model.Devices.Device, int, bool> action)
        {
            // A disk given as command parameter takes precedence over SelectedDisk.
            var disk = parameter as DiskInfo ?? SelectedDisk;
            if (disk == null) return;
            _viewManager.ShowConfirmationModal("WARNING", "DiskActionConfirmation", ok =>
            {
                if (!ok) return;
                // The service identifies the disk by its Name.
                if (!action(Device, disk.Name))
                    _viewManager.ShowWarningMessageModal("ErrorTitle", "Settings_Failed_To_Save_In_Device");
                // The tab is read again whether or not the action succeeded, so the list shows
                // what the device now reports.
                LoadTab();
            });
        }

        /// <summary>
        /// The local disks have nothing to save; the remote storage needs the server's address.
        /// </summary>
        private void Save(bool close)
        {
            if (SelectedIndex == LocalStorageTab)
            {
                // On the local tab Apply does nothing, and Save only closes with a true result.
                if (close) _viewManager.CloseModal(this, true);
                return;
            }
            // The address is checked only while remote storage is on, so an inactive setup with an
            // empty address can still be saved.
            if (RemoteStorageActive && !NewIpFilterModalViewModel.IsAddress(IpAddress))
            {
                _viewManager.ShowWarningMessageModal("ERROR", "ERROR_INVALID_FIELD");
                return;
            }
            // With anonymous login the user name sent is the fixed text anonymity instead of the
            // typed one. The schedules go back as the same list objects the period properties
            // edited. ReportSave receives the service result and whether to close.
            ReportSave(_deviceSettingsService.SetRemoteDiskSettings(Device, new DiskManagementSettings
            {
                RemoteStorageActive = RemoteStorageActive, IpAddress = IpAddress, Port = Port, User = IsAnonymousLogin ? "anonymity" : User,
                Password = Password, IsAnonymousLogin = IsAnonymousLogin, RemotePath = RemotePath, FileSize = FileSize,
                UploadInterval = UploadInterval, RecordingSchedules = RecordingSchedules,
            }), close);
        }
    }
}
