/*
 * Backs the add-device and edit-device form. Setting SelectedDevice copies a device, or defaults
 * for a new one, into the bound fields, and Save writes the fields back through Fill into a stored
 * or new Device. SynchronizeCommand reads the serial number and channel counts from the device
 * itself and stores nothing. Each saved device is appended to DevicesToConnect, which is never
 * cleared here, so add-and-continue collects several devices in one session. Edit mode depends
 * only on ID being non-zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using ValvoTec.Core;
using ValvoTec.Core.Exceptions;
using ValvoTec.Core.Service;
using ValvoTec.Core.ViewModel;
using ValvoTec.Model.Devices;
using ValvoTec.ViewModel.Commands;

namespace ValvoTec.ViewModel.Devices
{
    /// <summary>
    /// The modal that adds a device or edits one (SelectedDevice with an id): the devices it saves
    /// are in DevicesToConnect for the caller to connect.
    /// </summary>
    public class DeviceMenuWindowViewModel : ModalViewModelBase, IDeviceMenuWindowViewModel, INewDeviceMenuWindowViewModel, INewDeviceWindowViewModel
    {
        private readonly IDeviceService _deviceService;
        private readonly IDeviceGroupService _deviceGroupService;
        private readonly ISystemSettingsService _settingsService;
        private Device _selectedDevice;
        private List<DeviceGroup> _deviceGroups;
        private DeviceGroup _selectedGroup;
        private string _address;
        private int _port;
        private int _webPort;
        private string _name;
        private string _userName;
        private string _password;
        private bool _autoLogin;
        private bool _compatibilityMode;
        private string _serialNumber;
        private int? _videoInput;
        private int? _videoOutput;
        private int? _alarmInput;
        private int? _alarmOutput;
        private bool _isDeviceSynchronized;
        private bool _isSynchronizing;
        private bool _isMainIPEnabled;
        private bool _isDomainEnabled;
        private bool _isAlternativeIPEnabled;
        private bool _isCallazoCloudEnabled;

        public DeviceMenuWindowViewModel(IViewManager viewManager, IDeviceService deviceService, IDeviceGroupService deviceGroupService, ISystemSettingsService settingsService)
            : base(viewManager)
        {
            _deviceService = deviceService;
            _deviceGroupService = deviceGroupService;
            _settingsService = settingsService;
            // Runs the SelectedDevice setter, so the form opens filled with the default login, a
            // group and the IP connection.
            SelectedDevice = null;
        }

        public List<DeviceGroup> DeviceGroups { get => _deviceGroups; set { _deviceGroups = value; OnPropertyChanged(); } }
        public DeviceGroup SelectedGroup { get => _selectedGroup; set { _selectedGroup = value; OnPropertyChanged(); } }
        public string Address { get => _address; set { _address = value; OnPropertyChanged(); } }
        public int Port { get => _port; set { _port = value; OnPropertyChanged(); } }
        public int WebPort { get => _webPort; set { _webPort = value; OnPropertyChanged(); } }
        public string Name { get => _name; set { _name = value; OnPropertyChanged(); } }
        public string UserName { get => _userName; set { _userName = value; OnPropertyChanged(); } }
        public string Password { get => _password; set { _password = value; OnPropertyChanged(); } }
        public bool AutoLogin { get => _autoLogin; set { _autoLogin = value; OnPropertyChanged(); } }
        public bool CompatibilityMode { get => _compatibilityMode; set { _compatibilityMode = value; OnPropertyChanged(); } }
        public string SerialNumber { get => _serialNumber; set { _serialNumber = value; OnPropertyChanged(); } }
        public int? VideoInput { get => _videoInput; set { _videoInput = value; OnPropertyChanged(); } }
        public int? VideoOutput { get => _videoOutput; set { _videoOutput = value; OnPropertyChanged(); } }
        public int? AlarmInput { get => _alarmInput; set { _alarmInput = value; OnPropertyChanged(); } }
        public int? AlarmOutput { get => _alarmOutput; set { _alarmOutput = value; OnPropertyChanged(); } }
        public bool IsDeviceSynchronized { get => _isDeviceSynchronized; set { _isDeviceSynchronized = value; OnPropertyChanged(); } }
        public bool IsSynchronizing { get => _isSynchronizing; set { _isSynchronizing = value; OnPropertyChanged(); } }
        public bool IsMainIPEnabled { get => _isMainIPEnabled; set { _isMainIPEnabled = value; OnPropertyChanged(); } }
        public bool IsDomainEnabled { get => _isDomainEnabled; set { _isDomainEnabled = value; OnPropertyChanged(); } }
        public bool IsAlternativeIPEnabled { get => _isAlternativeIPEnabled; set { _isAlternativeIPEnabled = value; OnPropertyChanged(); } }
        public bool IsCallazoCloudEnabled { get => _isCallazoCloudEnabled; set { _isCallazoCloudEnabled = value; OnPropertyChanged(); } }
        /// <summary>
        /// Taken from the selected device's Id; 0 means the form adds a device.
        /// </summary>
        public long ID { get; set; }
        /// <summary>
        /// Only grows: every successful Save appends the device it stored.
        /// </summary>
        public List<Device> DevicesToConnect { get; } = new List<Device>();

        public bool IsEditing => ID != 0;
        public bool IsCreating => !IsEditing;
        public override string TitleKey => IsEditing ? "EditDevice" : "NewDevice";

        /// <summary>
        /// The device to edit, or (without an id) a found device to add; null for a new one. The
        /// fields take its values.
        /// </summary>
        public Device SelectedDevice
        {
            get => _selectedDevice;
            set
            {
                _selectedDevice = value;
                // Defaults for a new device come from the current system settings, with the IP
                // connection preselected.
                var device = value ?? new Device { UserName = _settingsService.GetCurrentSettings().DefaultDeviceUser, Password = _settingsService.GetCurrentSettings().DefaultDevicePassword, IsMainIPEnabled = true };
                ID = device.Id;
                DeviceGroups = _deviceGroupService.GetAll();
                // The group is the device's own, else the one named DefaultGroup, else the first;
                // it is null when no group exists.
                SelectedGroup = DeviceGroups.FirstOrDefault(g => g.Id == device.DeviceGroup?.Id) ?? DeviceGroups.FirstOrDefault(g => g.Name == "DefaultGroup") ?? DeviceGroups.FirstOrDefault();
                Name = device.Name;
                Address = device.Address;
                Port = device.Port;
                WebPort = device.WebPort;
                // An empty user name is shown as admin.
                UserName = string.IsNullOrEmpty(device.UserName) ? "admin" : device.UserName;
                Password = device.Password;
                AutoLogin = device.AutoLogin;
                CompatibilityMode = device.CompatibilityMode;
                SerialNumber = device.SerialNumber;
                VideoInput = device.VideoInputs;
                VideoOutput = device.VideoOutputs;
                AlarmInput = device.AlarmInputs;
                AlarmOutput = device.AlarmOutputs;
                IsMainIPEnabled = device.IsMainIPEnabled || value == null;
                IsDomainEnabled = device.IsDomainEnabled;
                IsAlternativeIPEnabled = device.IsAlternativeIPEnabled;
                IsCallazoCloudEnabled = device.IsCallazoCloudEnabled;
                // Each new selection resets any earlier synchronisation result.
                IsDeviceSynchronized = false;
                OnPropertyChanged(nameof(IsEditing));
                OnPropertyChanged(nameof(IsCreating));
                OnPropertyChanged(nameof(TitleKey));
            }
        }

        /// <summary>
        /// Closes only when Save succeeds; a failed save has already shown its warning and keeps
        /// the form open.
        /// </summary>
        public ICommand SaveCommand => new DelegateCommand(o =>
        {
            if (Save())
                _viewManager.CloseModal(this, true);
        });

        /// <summary>
        /// The same command as SaveCommand: it saves and closes.
        /// </summary>
        public ICommand AddCommand => SaveCommand;

        public ICommand AddAndContinueCommand => new DelegateCommand(o =>
        {
            // On success the form is reset for another new device while the modal stays open.
            if (Save())
                SelectedDevice = null;
        });

        /// <summary>
        /// Reads the device's serial number and its channel and alarm counts from the device.
        /// </summary>
        public ICommand SynchronizeCommand => new DelegateCommand(async o =>
        {
            // Name checks are skipped here because nothing is stored; the address, port and cloud
            // rules still apply.
            if (!Validate(false))
                return;
            IsSynchronizing = true;
            try
            {
                // A Melnevel device edited keeps its adapter; any other (typed in, or a found model with no
                // adapter of its own) is read as Melnonex, as before.
                var synced = await _deviceService.SyncDevice(Fill(new Device { Manufacturer = SelectedDevice?.Manufacturer == ManufacturerType.Melnevel ? ManufacturerType.Melnevel : ManufacturerType.Melnonex }));
                // A null result or an offline device counts as failure.
                IsDeviceSynchronized = synced != null && synced.IsOnline;
                if (IsDeviceSynchronized)
                {
                    SerialNumber = synced.SerialNumber;
                    VideoInput = synced.VideoInputs;
                    VideoOutput = synced.VideoOutputs;
                    AlarmInput = synced.AlarmInputs;
                    AlarmOutput = synced.AlarmOutputs;
                    // The read's session ends here.
                    await Task.Run(() => _deviceService.DisconnectDevice(synced));
                }
                else
                {
                    _viewManager.ShowWarningMessageModal("WARNING", "FAILED_TO_ACCESS_DEVICE_MESSAGE");
                }
            }
            finally
            {
                // Reset even when the read throws.
                IsSynchronizing = false;
            }
        });

        /// <summary>
        /// Selects the connection the device uses: IP, Domain, AlternativeIP or Cloud.
        /// </summary>
        public ICommand SetConnectionFieldCommand => new DelegateCommand(o =>
        {
            // A known name leaves exactly one flag true; any other parameter, including null,
            // clears all four.
            var connection = o as string;
            IsMainIPEnabled = connection == "IP";
            IsDomainEnabled = connection == "Domain";
            IsAlternativeIPEnabled = connection == "AlternativeIP";
            IsCallazoCloudEnabled = connection == "Cloud";
        });

        /// <summary>
        /// A name is needed and may not be another device's; an address is needed unless the device
        /// connects by its serial number through the cloud.
        /// </summary>
        private bool Validate(bool checkName = true)
        {
            string error = null;
            // The first failing check decides the message, so only one warning is shown. The
            // duplicate-name check is skipped when editing with the name unchanged, so a device
            // keeps its own name. An empty address passes only with the cloud connection selected
            // and a serial number set. The port must lie between 1 and 65535.
            if (checkName && string.IsNullOrWhiteSpace(Name))
                error = "EmptyDeviceName";
            else if (checkName && (IsCreating || SelectedDevice?.Name != Name) && _deviceService.NameExists(Name))
                error = "ALREADY_EXISTS_DEVICE";
            else if (string.IsNullOrWhiteSpace(Address) && !(IsCallazoCloudEnabled && !string.IsNullOrWhiteSpace(SerialNumber)))
                error = "EmptyDeviceAddress";
            else if (Port <= 0 || Port > 65535)
                error = "ERROR_INVALID_FIELD";
            if (error != null)
                _viewManager.ShowWarningMessageModal("WARNING", error);
            return error == null;
        }

        private Device Fill(Device device)
        {
            // The name and address are trimmed; the login and serial number are stored as typed.
            device.Name = Name?.Trim();
            device.Address = Address?.Trim();
            device.Port = Port;
            device.WebPort = WebPort;
            device.UserName = UserName;
            device.Password = Password;
            device.AutoLogin = AutoLogin;
            device.CompatibilityMode = CompatibilityMode;
            device.SerialNumber = SerialNumber;
            device.VideoInputs = VideoInput;
            device.VideoOutputs = VideoOutput;
            device.AlarmInputs = AlarmInput;
            device.AlarmOutputs = AlarmOutput;
            device.IsMainIPEnabled = IsMainIPEnabled;
            device.IsDomainEnabled = IsDomainEnabled;
            device.IsAlternativeIPEnabled = IsAlternativeIPEnabled;
            device.IsCallazoCloudEnabled = IsCallazoCloudEnabled;
            device.DeviceGroup = SelectedGroup;
            return device;
        }

        /// <summary>
        /// Stores the device (a found device keeps its manufacturer and model) and queues it to
        /// connect.
        /// </summary>
        private bool Save()
        {
            if (!Validate())
                return false;
            // Editing writes into the stored record read by ID. Adding writes into SelectedDevice
            // when one is set, so a found device keeps fields the form does not show; otherwise it
            // writes into a new Device.
            var device = Fill(IsEditing ? _deviceService.GetById(ID) : SelectedDevice ?? new Device());
            try
            {
                _deviceService.CreateOrUpdate(device);
            }
            catch (ValidationException)
            {
                // A ValidationException from the service is shown as a duplicate name, and any
                // other exception as a general error. In both cases Save returns false and the
                // modal stays open.
                _viewManager.ShowWarningMessageModal("WARNING", "ALREADY_EXISTS_DEVICE");
                return false;
            }
            catch (Exception)
            {
                _viewManager.ShowErrorModal("ErrorTitle", "GeneralSettingsError");
                return false;
            }
            // Queued only after storing succeeded.
            DevicesToConnect.Add(device);
            return true;
        }
    }
}
