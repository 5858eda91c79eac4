/*
 * Loads a device's automatic-registration settings into editable properties and writes them back
 * to the device through the auto-register service. LoadDeviceInfo has to run first. It keeps the
 * device that SaveCommand later sends to and stores. It fills each field from the device's
 * configuration, falling back to the stored register id and to the system settings' register
 * server address and port. Saving validates the id, sends the configuration, and only on success
 * updates the stored device and closes the modal.
 */
using System.Windows.Input;
using ValvoTec.Core;
using ValvoTec.Core.Enums;
using ValvoTec.Core.Service;
using ValvoTec.Core.ViewModel;
using ValvoTec.Model.Devices;
using ValvoTec.ViewModel.Commands;

namespace ValvoTec.ViewModel.Devices
{
    /// <summary>
    /// A device's active registration: its register id and the register server it connects to,
    /// read from and written to the device.
    /// </summary>
    public class DeviceRegisterConnectionModalViewModel : ModalViewModelBase, IDeviceRegisterConnectionModalViewModel
    {
        private readonly IAutoRegisterService _autoRegisterService;
        private readonly IDeviceService _deviceService;
        private readonly ISystemSettingsService _settingsService;
        /// <summary>
        /// Set only by LoadDeviceInfo; SaveCommand reads its Id and Manufacturer, so loading must
        /// happen before saving.
        /// </summary>
        private Device _device;
        private string _registerId;
        private string _serverAddress;
        private int _connectionPort;
        private bool _isEnabled;

        public DeviceRegisterConnectionModalViewModel(IViewManager viewManager, IAutoRegisterService autoRegisterService, IDeviceService deviceService, ISystemSettingsService settingsService) : base(viewManager)
        {
            _autoRegisterService = autoRegisterService;
            _deviceService = deviceService;
            _settingsService = settingsService;
        }

        public override string TitleKey => "DeviceRegisterConnection";

        public Device Device => _device;
        public string RegisterID { get => _registerId; set { _registerId = value; OnPropertyChanged(); } }
        public string ServerAddress { get => _serverAddress; set { _serverAddress = value; OnPropertyChanged(); } }
        public int ConnectionPort { get => _connectionPort; set { _connectionPort = value; OnPropertyChanged(); } }
        public bool IsEnabled { get => _isEnabled; set { _isEnabled = value; OnPropertyChanged(); } }

        /// <summary>
        /// What the device has; the register server of the settings where the device has none.
        /// </summary>
        public void LoadDeviceInfo(Device device)
        {
            _device = device;
            var settings = _settingsService.GetCurrentSettings();
            // A device that gives no configuration gets an empty model, so each field below takes
            // its fallback.
            var config = _autoRegisterService.GetAutoRegisterDeviceConfig(device.Id, device.Manufacturer) ?? new AutoRegisterDeviceModel();
            // Empty and null ids both count as missing here, so the stored device's id is shown
            // instead.
            RegisterID = string.IsNullOrEmpty(config.RegisterID) ? device.RegisterID : config.RegisterID;
            ServerAddress = string.IsNullOrEmpty(config.ServerAddress) ? settings.RegisterServerIP : config.ServerAddress;
            // Zero means no port is set, e.g. a configured port of 0 with a settings port of 5000
            // shows 5000, while a configured 6000 shows 6000.
            ConnectionPort = config.ConnectionPort == 0 ? settings.RegisterServerPort : config.ConnectionPort;
            IsEnabled = config.IsEnabled;
            // Device only exposes the field, so its change has to be raised by hand for the view
            // to see the new device.
            OnPropertyChanged(nameof(Device));
        }

        /// <summary>
        /// The device takes the registration; the stored device keeps its register id, so the
        /// register server accepts it.
        /// </summary>
        public ICommand SaveCommand => new DelegateCommand(o =>
        {
            // A disabled registration may have an empty id; only an enabled one needs a non-blank
            // id, and whitespace counts as blank.
            if (IsEnabled && string.IsNullOrWhiteSpace(RegisterID))
            {
                _viewManager.ShowWarningMessageModal("WARNING", "ERROR_INVALID_FIELD");
                return;
            }
            // Nulls become empty strings before sending; the register and server counts are always
            // one, matching the single id and server this modal edits.
            var model = new AutoRegisterDeviceModel { RegisterID = RegisterID ?? "", ServerAddress = ServerAddress ?? "", ConnectionPort = ConnectionPort, IsEnabled = IsEnabled, RegistersNumber = 1, ServersNumber = 1 };
            var status = _autoRegisterService.SetAutoRegisterDeviceConfig(_device.Id, _device.Manufacturer, model);
            // NotSupported gets its own message and any other failure the generic save failure;
            // either way the stored device is left unchanged and the modal stays open.
            if (status != AutoRegisterDeviceConfigStatus.SuccessSettingConfiguration)
            {
                _viewManager.ShowErrorModal("ErrorTitle", status == AutoRegisterDeviceConfigStatus.NotSupported ? "DEVICE_UNSUPPORTED_MESSAGE" : "Settings_Failed_To_Save_In_Device");
                return;
            }
            // The stored copy is updated only after the device accepted the configuration, so the
            // stored id and enabled flag never run ahead of the device.
            _device.RegisterID = RegisterID;
            _device.IsRegisterEnabled = IsEnabled;
            _deviceService.CreateOrUpdate(_device);
            _viewManager.CloseModal(this, true);
        });
    }
}
