/*
 * Searches two logs, each with its own date range and observation text. The system search sends
 * the checked event types to the log service. The device search reads the chosen device's log on a
 * background task while IsLoading is set. Both then filter the rows in memory through Holds and
 * replace their bound collection, so the grid is redrawn. The device list is read once, and
 * choosing an entry looks up its device while search is disabled.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using ValvoTec.Core;
using ValvoTec.Core.Enums;
using ValvoTec.Core.Logs;
using ValvoTec.Core.Service;
using ValvoTec.Core.ViewModel;
using ValvoTec.Model;
using ValvoTec.Model.Devices;
using ValvoTec.Model.Settings;
using ValvoTec.ViewModel.Commands;

namespace ValvoTec.ViewModel.Logs
{
    /// <summary>
    /// Log tab: the system's event log searched by dates and event types, and a device's own log
    /// searched by dates. The observation texts narrow each result to the rows that hold them.
    /// </summary>
    public class LogWindowViewModel : TabViewModel, ILogWindowViewModel
    {
        private readonly ILogService _logService;
        private readonly IDeviceService _deviceService;
        private readonly ISystemSettingsService _settingsService;
        private Device _selectedDevice;
        private DeviceLogDto _selectedDeviceEntry;
        private bool _isLoading;
        private bool _isLoadingCombo;
        private ObservableCollection<Log> _logs = new ObservableCollection<Log>();
        private ObservableCollection<DeviceLogItem> _deviceLogs = new ObservableCollection<DeviceLogItem>();

        public LogWindowViewModel(IViewManager viewManager, ILogService logService, IDeviceService deviceService, ISystemSettingsService settingsService)
            : base(viewManager)
        {
            _logService = logService;
            _deviceService = deviceService;
            _settingsService = settingsService;
            // Both ranges start as today, from midnight to its last second, 23:59:59.
            SystemStartDate = DeviceStartDate = DateTime.Today;
            SystemEndDate = DeviceEndDate = DateTime.Today.AddDays(1).AddSeconds(-1);
            // Every event type but All becomes a check box keyed by its name. The selection starts
            // as a separate dictionary holding all of them, so unchecking one leaves EventTypes
            // whole.
            EventTypes = Enum.GetValues(typeof(EventType)).Cast<EventType>().Where(t => t != EventType.All)
                .ToDictionary(t => t.ToString(), t => (object)t);
            EventsTypeSelected = new Dictionary<string, object>(EventTypes);
            // The device list is read once here and the property has no setter, so it never
            // changes afterwards.
            Devices = _deviceService.GetAllDevicesNameAsync();
        }

        public ObservableCollection<ITabView> TabItems { get; set; } = new ObservableCollection<ITabView>();
        public DateTime SystemStartDate { get; set; }
        public DateTime SystemEndDate { get; set; }
        public Dictionary<string, object> EventsTypeSelected { get; set; }
        public string SystemObservation { get; set; }
        public DateTime DeviceStartDate { get; set; }
        public DateTime DeviceEndDate { get; set; }
        public string DeviceObservation { get; set; }
        public Dictionary<string, object> EventTypes { get; }
        public List<DeviceLogDto> Devices { get; }
        /// <summary>
        /// Read from the current settings on every get, with no change raised.
        /// </summary>
        public bool IsClockType24 => _settingsService.GetCurrentSettings().SelectedTimeFormatOption == TimeFormatOptions.HourSystem24;
        public bool IsDeviceSearchEnabled => SelectedDevice != null && !IsLoadingCombo;

        public ObservableCollection<Log> Logs
        {
            get => _logs;
            set { _logs = value; OnPropertyChanged(); }
        }

        public ObservableCollection<DeviceLogItem> DeviceLogs
        {
            get => _deviceLogs;
            set { _deviceLogs = value; OnPropertyChanged(); }
        }

        public bool IsLoading
        {
            get => _isLoading;
            set { _isLoading = value; OnPropertyChanged(); }
        }

        public bool IsLoadingCombo
        {
            get => _isLoadingCombo;
            set { _isLoadingCombo = value; OnPropertyChanged(); OnPropertyChanged(nameof(IsDeviceSearchEnabled)); }
        }

        /// <summary>
        /// The entry chosen in the device list; the device it names is read for the search.
        /// </summary>
        public DeviceLogDto SelectedDeviceEntry
        {
            get => _selectedDeviceEntry;
            set
            {
                _selectedDeviceEntry = value;
                // Search is disabled while the chosen entry's device is read, and SelectedDevice
                // is cleared when the entry is.
                IsLoadingCombo = true;
                SelectedDevice = value == null ? null : _deviceService.GetById(value.Id);
                IsLoadingCombo = false;
            }
        }

        public Device SelectedDevice
        {
            get => _selectedDevice;
            set { _selectedDevice = value; OnPropertyChanged(); OnPropertyChanged(nameof(IsDeviceSearchEnabled)); }
        }

        public ICommand SearchSystemLogsCommand => new DelegateCommand(o => SearchSystemLogs());
        public ICommand SearchDeviceLogsCommand => new DelegateCommand(async o => await SearchDeviceLogs());

        /// <summary>
        /// Asks for the file and hands it to the exporter the view gives as parameter, which
        /// writes the grid it shows.
        /// </summary>
        public ICommand ExportCommand => new DelegateCommand(o =>
        {
            var fileName = _viewManager.ShowSaveDialog("Logs", ".csv", "CSV");
            if (!string.IsNullOrEmpty(fileName))
                (o as Action<string>)?.Invoke(fileName);
        });

        public void SearchSystemLogs()
        {
            // OfType keeps only EventType values, so only the checked types are sent.
            var types = EventsTypeSelected.Values.OfType<EventType>().ToList();
            var logs = _logService.GetLogsWithFilters(SystemStartDate, SystemEndDate, types)
                .Where(l => Holds(l.Observation, SystemObservation));
            Logs = new ObservableCollection<Log>(logs);
        }

        public async Task SearchDeviceLogs()
        {
            if (SelectedDevice == null)
                return;
            IsLoading = true;
            try
            {
                // The device is captured before Task.Run so the background read uses the one
                // chosen when the search began.
                var device = SelectedDevice;
                // The end day is searched whole, to its last second.
                var items = await Task.Run(() => _deviceService.GetDeviceLogByDate(device, DeviceStartDate, DeviceEndDate.Date.AddDays(1).AddSeconds(-1), DeviceLogType.AllLogs));
                // A null result gives an empty grid. The start date is used as set, while the end
                // is widened, so 10:30 becomes 23:59:59 of that day.
                DeviceLogs = new ObservableCollection<DeviceLogItem>((items ?? new List<DeviceLogItem>()).Where(i => Holds(i.Detail, DeviceObservation)));
            }
            finally
            {
                // IsLoading is reset even when the read throws.
                IsLoading = false;
            }
        }

        private static bool Holds(string text, string part)
        {
            // An empty or null part matches every row, and a null text counts as empty. The match
            // is a case-insensitive substring, so "door" holds in "Front DOOR opened".
            return string.IsNullOrEmpty(part) || (text ?? "").IndexOf(part, StringComparison.OrdinalIgnoreCase) >= 0;
        }
    }
}
