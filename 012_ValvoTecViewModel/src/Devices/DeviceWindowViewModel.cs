/*
 * Backs the devices tab: the registered-device list with its counters and device tree, and a list
 * of network-discovered devices not yet registered. Connection states live in _statuses, filled by
 * connect calls and the service's events. ReloadGrids re-reads the stored devices, applies those
 * states, keeps checks by id, rebuilds the lists and drops found devices that duplicate registered
 * ones. Connect, Delete, disconnects and the modal callbacks all end in ReloadGrids. OnClosed
 * stops discovery and removes the event handlers added in the constructor.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using ValvoTec.Core;
using ValvoTec.Core.Enums;
using ValvoTec.Core.Service;
using ValvoTec.Core.ViewModel;
using ValvoTec.Core.Wrappers;
using ValvoTec.Model.Devices;
using ValvoTec.ViewModel.Commands;
using ValvoTec.ViewModel.Controls;
using CheckItem = ValvoTec.Core.Wrappers.CheckItem<ValvoTec.Model.Devices.Device>;

namespace ValvoTec.ViewModel.Devices
{
    /// <summary>
    /// The devices tab: the registered devices (with the device tree), the devices found on the
    /// network, the default login for new devices, and connecting, editing, importing and exporting
    /// devices.
    /// </summary>
    public class DeviceWindowViewModel : TabViewModel, IDeviceWindowViewModel
    {
        private readonly IDeviceService _deviceService;
        private readonly ISystemSettingsService _settingsService;
        private string _defaultUsername;
        private string _defaultPassword;
        /// <summary>
        /// True while the typed default user differs from the saved setting; SaveDefaultLogin
        /// clears it.
        /// </summary>
        private bool _changedDefaultUser;
        private bool _changedDefaultPassword;
        private int _deviceCounter;
        private int _onlineDeviceCounter;
        private bool _isLoading;
        private ObservableCollection<CheckItem> _foundDeviceList = new ObservableCollection<CheckItem>();
        private ObservableCollection<CheckItem> _deviceList = new ObservableCollection<CheckItem>();
        // Written by the adapters' news on their threads as well as by the window's.
        private readonly ConcurrentDictionary<long, DeviceConnectionStatus> _statuses = new ConcurrentDictionary<long, DeviceConnectionStatus>();

        public DeviceWindowViewModel(IViewManager viewManager, IDeviceService deviceService, IDeviceGroupService deviceGroupService, ISystemSettingsService settingsService)
            : base(viewManager)
        {
            _deviceService = deviceService;
            _settingsService = settingsService;
            DeviceTree = new DeviceTreeViewModel<Channel>(viewManager, deviceService, deviceGroupService);
            Children.Add(DeviceTree);
            // Runs before the events are hooked, so the first reload finds _statuses empty and
            // every device keeps the status it was stored with.
            ResetDefaultLogin();
            ReloadGrids();
            // Both events share one handler, which records the device's status and reloads on the
            // UI thread.
            _deviceService.DevicesChanged += OnDevicesChanged;
            _deviceService.DeviceStatusChanged += OnDevicesChanged;
        }

        /// <summary>
        /// The registered devices by group.
        /// </summary>
        public DeviceTreeViewModel<Channel> DeviceTree { get; }

        public string DefaultUsername
        {
            get => _defaultUsername;
            // A null saved user compares as empty, so an empty field against an unset setting
            // counts as unchanged.
            set { _defaultUsername = value; ChangedDefaultUser = value != (_settingsService.GetCurrentSettings().DefaultDeviceUser ?? ""); OnPropertyChanged(); }
        }

        public string DefaultPassword
        {
            get => _defaultPassword;
            set { _defaultPassword = value; ChangedDefaultPassword = value != (_settingsService.GetCurrentSettings().DefaultDevicePassword ?? ""); OnPropertyChanged(); }
        }

        public bool ChangedDefaultUser { get => _changedDefaultUser; set { _changedDefaultUser = value; OnPropertyChanged(); } }
        public bool ChangedDefaultPassword { get => _changedDefaultPassword; set { _changedDefaultPassword = value; OnPropertyChanged(); } }
        public int DeviceCounter { get => _deviceCounter; set { _deviceCounter = value; OnPropertyChanged(); } }
        public int OnlineDeviceCounter { get => _onlineDeviceCounter; set { _onlineDeviceCounter = value; OnPropertyChanged(); } }
        public bool IsLoading { get => _isLoading; set { _isLoading = value; OnPropertyChanged(); } }
        public ObservableCollection<CheckItem> FoundDeviceList { get => _foundDeviceList; set { _foundDeviceList = value; OnPropertyChanged(); } }
        public ObservableCollection<CheckItem> DeviceList { get => _deviceList; set { _deviceList = value; OnPropertyChanged(); } }

        public ICommand ExportCommand => new DelegateCommand(o => _viewManager.ShowImportExportSourceWindow(this, WindowType.Export));
        public ICommand ImportCommand => new DelegateCommand(o => _viewManager.ShowImportExportSourceWindow(this, WindowType.WindowImportDevice));
        /// <summary>
        /// Only checked found rows are passed on; an empty selection becomes a warning in
        /// AddFoundDevices.
        /// </summary>
        public ICommand AddCommand => new DelegateCommand(async o => await AddFoundDevices(FoundDeviceList.Where(i => i.IsChecked).Select(i => i.Content).ToList()));
        /// <summary>
        /// The modal gets the clicked device and calls OnDevicesSaved with what it saved.
        /// </summary>
        public ICommand AddSingleCommand => new DelegateCommand(o => _viewManager.ShowNewDeviceModal(OnDevicesSaved, DeviceOf(o)));
        public ICommand DeleteSingleDeviceCommand => new DelegateCommand(o => Delete(new List<Device> { DeviceOf(o) }));
        public ICommand DeleteCheckedDeviceCommand => new DelegateCommand(o => Delete(CheckedDevices));
        public ICommand EditDeviceCommand => new DelegateCommand(o => _viewManager.ShowNewDeviceModal(OnDevicesSaved, DeviceOf(o)));
        public ICommand NewDeviceCommand => new DelegateCommand(o => _viewManager.ShowNewDeviceModal(OnDevicesSaved, null));
        public ICommand ResetDefaultLoginCommand => new DelegateCommand(o => ResetDefaultLogin());
        public ICommand SaveDefaultLoginCommand => new DelegateCommand(o => SaveDefaultLogin());
        public ICommand SelectAllDevicesCommand => new DelegateCommand(o => SelectAll(DeviceList, o));
        public ICommand SelectAllFoundDevicesCommand => new DelegateCommand(o => SelectAll(FoundDeviceList, o));
        public ICommand RefreshCommand => new DelegateCommand(o => Discover());
        public ICommand OpenCallazoCloudCommand => new DelegateCommand(o => _viewManager.ShowImportIsicDevicesWindow(this));
        /// <summary>
        /// A new collection replaces the list instead of reordering it in place, and the property
        /// change makes the view rebind.
        /// </summary>
        public ICommand SortDeviceListCommand => new DelegateCommand(o => DeviceList = Sorted(DeviceList, o as string));
        public ICommand SortFoundDeviceListCommand => new DelegateCommand(o => FoundDeviceList = Sorted(FoundDeviceList, o as string));
        public ICommand OpenWebInterfaceDeviceSettings => new DelegateCommand(o => { if (Selected(o)) _viewManager.OpenWebInterface(DeviceOf(o)); });
        public ICommand OpenFirmwareVersionModal => new DelegateCommand(o => { if (Selected(o)) _viewManager.ShowFirmwareUpdateModal(DeviceOf(o)); });
        /// <summary>
        /// Connects every device the service stores, not only the listed or checked ones.
        /// </summary>
        public ICommand ManualConnectAllCommand => new DelegateCommand(async o => await Connect(_deviceService.GetAll()));
        public ICommand ManualConnectionCommand => new DelegateCommand(async o => await Connect(new List<Device> { DeviceOf(o) }));
        /// <summary>
        /// Forgetting the status means the next reload no longer overrides the stored device's own
        /// connection status.
        /// </summary>
        public ICommand ManualDisconnectionCommand => new DelegateCommand(async o => { if (!Selected(o)) return; await _deviceService.ManualDisconnectionAsync(DeviceOf(o)); _statuses.TryRemove(DeviceOf(o).Id, out _); ReloadGrids(); });
        /// <summary>
        /// Clearing every status after disconnecting all does the same for all devices at once.
        /// </summary>
        public ICommand ManualDisconnectionAllCommand => new DelegateCommand(async o => { await _deviceService.DisconnectAllDevices(); _statuses.Clear(); ReloadGrids(); });
        public ICommand EditingMultipleDevicesCommand => new DelegateCommand(o =>
        {
            // The connected devices whose stored address or credentials the modal changed log in again, as after the single edit.
            var connected = CheckedDevices.Where(d => d.IsOnline).ToDictionary(d => d.Id, Login);
            _viewManager.ShowEditingMultipleDevicesModalView(CheckedDevices);
            // Logins were captured before the modal call and are compared with devices re-read
            // from the service after it returns. Only devices online at that point can be
            // reconnected, and with no change OnDevicesSaved just reloads.
            OnDevicesSaved(connected.Keys.Select(_deviceService.GetById).Where(d => Login(d) != connected[d.Id]).ToList());
        });

        /// <summary>
        /// One string holds all four connection fields, so a single comparison detects a change in
        /// any of them, e.g. address "host", port 80, user "admin" and password "pw" give
        /// "host\n80\nadmin\npw".
        /// </summary>
        private static string Login(Device d) => string.Join("\n", d.Address, d.Port, d.UserName, d.Password);

        private List<Device> CheckedDevices => DeviceList.Where(i => i.IsChecked).Select(i => i.Content).ToList();

        /// <summary>
        /// A command's parameter is the device or its row.
        /// </summary>
        private static Device DeviceOf(object parameter) => parameter as Device ?? (parameter as CheckItem)?.Content ?? (parameter as DeviceWrapper)?.Content;

        /// <summary>
        /// False, with the warning Excluir gives, when no row is selected.
        /// </summary>
        private bool Selected(object parameter)
        {
            if (DeviceOf(parameter) != null)
                return true;
            _viewManager.ShowWarningMessageModal("WARNING", "SelectDevice");
            return false;
        }

        public void ReloadGrids()
        {
            // A null from the service is treated as no devices.
            var devices = _deviceService.GetAll() ?? new List<Device>();
            // The stored devices do not know their connection: it comes from the connections made and the adapters' news.
            devices.Where(d => _statuses.ContainsKey(d.Id)).ToList().ForEach(d => d.ConnectionStatus = _statuses[d.Id]);
            // Checks carry over by id because every reload builds new rows from fresh device
            // objects; a checked id whose device was deleted simply finds no row.
            var checkedIds = DeviceList.Where(i => i.IsChecked).Select(i => i.Content.Id).ToList();
            // Always ordered by name, so an order set by SortDeviceListCommand lasts only until
            // the next reload.
            DeviceList = new ObservableCollection<CheckItem>(devices.OrderBy(d => d.Name).Select(d => new CheckItem(d, checkedIds.Contains(d.Id))));
            DeviceCounter = devices.Count;
            // Counted after the known statuses are applied, so the online count follows the
            // connections and events, not only what was stored.
            OnlineDeviceCounter = devices.Count(d => d.IsOnline);
            DeviceTree.Reload();
            // Runs last because it compares against the DeviceList just built.
            RemoveDuplicatesFoundDevices();
        }

        /// <summary>
        /// A found device leaves the list when it is registered or already listed, by serial number
        /// or by address and port.
        /// </summary>
        public void RemoveDuplicatesFoundDevices()
        {
            var registered = DeviceList.Select(i => i.Content).ToList();
            var kept = new List<CheckItem>();
            foreach (var item in FoundDeviceList)
            {
                // Each found item is checked against the registered devices and the found items
                // already kept, so of two entries for one device only the first stays.
                if (!registered.Concat(kept.Select(k => k.Content)).Any(d => SameDevice(d, item.Content)))
                    kept.Add(item);
            }
            // The collection is replaced only when something was dropped, so most reloads raise no
            // change for the found list.
            if (kept.Count != FoundDeviceList.Count)
                FoundDeviceList = new ObservableCollection<CheckItem>(kept);
        }

        private static bool SameDevice(Device a, Device b)
        {
            // Only the first device's fields are tested for emptiness. Two devices without serial
            // numbers are matched by address and port alone, e.g. the same address with ports 80
            // and 8080 counts as two devices.
            return (!string.IsNullOrEmpty(a.SerialNumber) && a.SerialNumber == b.SerialNumber)
                || (!string.IsNullOrEmpty(a.Address) && a.Address == b.Address && a.Port == b.Port);
        }

        private void OnDevicesChanged(object sender, Core.Events.DevicesChangedEventArgs e)
        {
            // A stored copy (saved or moved to a group) does not know its connection: the known status stays.
            var stored = e.DataOperationType == DataOperationType.Create || e.DataOperationType == DataOperationType.Update;
            // Create and Update set a status only for a device not yet tracked; any other
            // operation type always overwrites the recorded status.
            if (e.Device != null && !(stored && _statuses.ContainsKey(e.Device.Id)))
                _statuses[e.Device.Id] = e.Device.ConnectionStatus;
            // Events may come from the adapters' threads, so the reload is handed to the view
            // manager's Invoke.
            _viewManager.Invoke(ReloadGrids);
        }

        /// <summary>
        /// Devices the new-device modal saved get connected; an edited device that is connected logs in
        /// again with its new address and credentials.
        /// </summary>
        private async void OnDevicesSaved(List<Device> devices)
        {
            if (devices != null && devices.Any())
            {
                // Disconnecting first forces the fresh login when Connect runs; the disconnects
                // run on a worker thread so the caller is not held up.
                await Task.Run(() => devices.ForEach(d => _deviceService.DisconnectDevice(d)));
                await Connect(devices);
            }
            else
                ReloadGrids();
        }

        private async Task Connect(List<Device> devices)
        {
            IsLoading = true;
            try
            {
                // Devices connect one after another, and null entries from DeviceOf are skipped.
                foreach (var device in devices.Where(d => d != null))
                {
                    var connected = await _deviceService.ConnectDevice(device);
                    // The status is stored under the id of the device the service returns.
                    _statuses[connected.Id] = connected.ConnectionStatus;
                }
            }
            finally
            {
                // The finally block clears IsLoading and reloads even when a connection throws;
                // the exception still reaches the caller.
                IsLoading = false;
                _viewManager.Invoke(ReloadGrids);
            }
        }

        /// <summary>
        /// Found devices are registered with the default login, with their own name when it is free.
        /// </summary>
        private async Task AddFoundDevices(List<Device> found)
        {
            if (!found.Any())
            {
                _viewManager.ShowWarningMessageModal("WARNING", "SelectDevice");
                return;
            }
            var added = new List<Device>();
            foreach (var device in found)
            {
                // The login is taken as currently typed, even if it has not been saved as the
                // default yet.
                device.UserName = DefaultUsername;
                device.Password = DefaultPassword;
                if (string.IsNullOrEmpty(device.Name) || _deviceService.NameExists(device.Name))
                    device.Name = (device.Model ?? "Device") + "_" + (device.SerialNumber ?? device.Address);
                added.Add(device);
            }
            // Nothing is stored here directly; the devices go to Connect, whose reload drops from
            // the found list those now registered.
            await Connect(added);
        }

        private void Delete(List<Device> devices)
        {
            // Nulls are dropped first, so a list of only nulls gets the same warning as an empty
            // one.
            devices = devices.Where(d => d != null).ToList();
            if (!devices.Any())
            {
                _viewManager.ShowWarningMessageModal("WARNING", "SelectDevice");
                return;
            }
            // Nothing is deleted until the callback reports confirmation; the modal lists the
            // devices' names.
            _viewManager.ShowConfirmationListMessageModal("MODAL_REMOVE_TITLE", "MODAL_SETTINGS_REMOVE_LABEL", devices.Select(d => d.Name).ToList(), confirmed =>
            {
                if (!confirmed)
                    return;
                _deviceService.Delete(devices.Select(d => d.Id).ToList());
                ReloadGrids();
            });
        }

        private void ResetDefaultLogin()
        {
            var settings = _settingsService.GetCurrentSettings();
            // Going through the properties recomputes the changed flags, which end false since the
            // values equal the settings.
            DefaultUsername = settings.DefaultDeviceUser ?? "";
            DefaultPassword = settings.DefaultDevicePassword ?? "";
        }

        private void SaveDefaultLogin()
        {
            // Writes into the object GetCurrentSettings returns.
            var settings = _settingsService.GetCurrentSettings();
            settings.DefaultDeviceUser = DefaultUsername;
            settings.DefaultDevicePassword = DefaultPassword;
            // The flags are cleared directly because the properties now equal the settings.
            ChangedDefaultUser = false;
            ChangedDefaultPassword = false;
        }

        private static void SelectAll(ObservableCollection<CheckItem> list, object parameter)
        {
            // A bool parameter sets the state; anything else toggles, checking all rows when any
            // is unchecked and unchecking all otherwise. Disabled rows count toward that test but
            // keep their own state.
            var check = parameter as bool? ?? list.Any(i => !i.IsChecked);
            foreach (var item in list.Where(i => i.IsEnabled))
                item.IsChecked = check;
        }

        /// <summary>
        /// Sorted by the named device property (by name when none); sorting again by the same one
        /// reverses the order.
        /// </summary>
        private static ObservableCollection<CheckItem> Sorted(ObservableCollection<CheckItem> list, string property)
        {
            // An unknown property name falls back to Name as well.
            var info = typeof(Device).GetProperty(string.IsNullOrEmpty(property) ? nameof(Device.Name) : property) ?? typeof(Device).GetProperty(nameof(Device.Name));
            var sorted = list.OrderBy(i => info.GetValue(i.Content)).ToList();
            // A list already ascending by that property comes back reversed, e.g. A, B, C sorted
            // again by name gives C, B, A, and sorting once more gives A, B, C.
            if (sorted.SequenceEqual(list))
                sorted.Reverse();
            return new ObservableCollection<CheckItem>(sorted);
        }

        /// <summary>
        /// Searches the network again; found devices appear as they answer.
        /// </summary>
        private void Discover()
        {
            // The running search is stopped and the list emptied before a new search starts.
            _deviceService.StopDiscover();
            FoundDeviceList = new ObservableCollection<CheckItem>();
            _deviceService.StartDiscover(found => _viewManager.Invoke(() =>
            {
                // Each answer is added on the UI thread and the list filtered at once, so a
                // registered or already found device disappears right away.
                FoundDeviceList.Add(new CheckItem(found));
                RemoveDuplicatesFoundDevices();
            }), error => _viewManager.Invoke(() => _viewManager.ShowErrorModal("ErrorTitle", error.Message, null, false)));
        }

        public override void OnClosed()
        {
            // Stopping discovery and unhooking both events keeps the service from calling into a
            // closed tab.
            _deviceService.StopDiscover();
            _deviceService.DevicesChanged -= OnDevicesChanged;
            _deviceService.DeviceStatusChanged -= OnDevicesChanged;
            base.OnClosed();
        }
    }
}
