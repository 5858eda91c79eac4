/*
 * Completes a registration attempt from an unknown device. Setting UnauthorizedRegister prepares a
 * login form for the attempt's register id. ValidateDeviceCommand stores the device with that
 * login, adds it to the auto-register list and drops the attempt. The modal closes as confirmed
 * only when all of those calls return without throwing, and IsLoading stays true while they run.
 */
using System.Windows.Input;
using ValvoTec.Core;
using ValvoTec.Core.Service;
using ValvoTec.Core.ViewModel;
using ValvoTec.Model;
using ValvoTec.Model.Devices;
using ValvoTec.Model.Settings;
using ValvoTec.ViewModel.Commands;

namespace ValvoTec.ViewModel.Devices
{
    /// <summary>
    /// Accepts a device that tried to register: with its login it is stored as an auto-register
    /// device and allowed, and its attempt leaves the list.
    /// </summary>
    public class ConnectionValidationViewModel : ModalViewModelBase, IConnectionValidationViewModel
    {
        private readonly IDeviceService _deviceService;
        private readonly IAutoRegisterService _autoRegisterService;
        private bool _isLoading;
        private ConnectionValidationDevice _connectionValidationDevice;
        private UnauthorizedRegisterAttempt _unauthorizedRegister;

        public ConnectionValidationViewModel(IViewManager viewManager, IDeviceService deviceService, IAutoRegisterService autoRegisterService) : base(viewManager)
        {
            _deviceService = deviceService;
            _autoRegisterService = autoRegisterService;
        }

        public override string TitleKey => "ConnectionValidation";

        public bool IsLoading { get => _isLoading; set { _isLoading = value; OnPropertyChanged(); } }
        public ConnectionValidationDevice ConnectionValidationDevice { get => _connectionValidationDevice; set { _connectionValidationDevice = value; OnPropertyChanged(); } }

        public UnauthorizedRegisterAttempt UnauthorizedRegister
        {
            get => _unauthorizedRegister;
            set
            {
                _unauthorizedRegister = value;
                // Each new attempt replaces the form, so anything typed for an earlier attempt is
                // discarded; the user name starts as admin.
                ConnectionValidationDevice = new ConnectionValidationDevice(value?.RegisterId) { UserName = "admin" };
                OnPropertyChanged();
            }
        }

        public ICommand ValidateDeviceCommand => new DelegateCommand(o =>
        {
            if (ConnectionValidationDevice == null || !ConnectionValidationDevice.ValidateFilds())
            {
                _viewManager.ShowWarningMessageModal("WARNING", "ERROR_INVALID_FIELD");
                return;
            }
            IsLoading = true;
            try
            {
                // A device already stored with this register id is reused. Otherwise a new one
                // takes the register id as its name, or the register id, an underscore and the IP
                // when that name is taken, for example R1_10.0.0.5.
                var device = _deviceService.GetByRegisterId(ConnectionValidationDevice.RegisterId) ?? new Device
                {
                    Name = _deviceService.NameExists(ConnectionValidationDevice.RegisterId) ? ConnectionValidationDevice.RegisterId + "_" + UnauthorizedRegister.Ip : ConnectionValidationDevice.RegisterId,
                    Address = UnauthorizedRegister?.Ip,
                    RegisterID = ConnectionValidationDevice.RegisterId,
                };
                // The login and the register flag are written on both paths, so a reused device
                // takes the new credentials.
                device.IsRegisterEnabled = true;
                device.UserName = ConnectionValidationDevice.UserName;
                device.Password = ConnectionValidationDevice.Password;
                // The device is stored before the auto-register list is updated and the attempt is
                // removed.
                _deviceService.CreateOrUpdate(device);
                _autoRegisterService.UpdateAutoRegisterDeviceList(device);
                _autoRegisterService.RemoveUnauthorizedRegisterByItem(UnauthorizedRegister);
            }
            finally
            {
                // Cleared even when a service call throws. The exception then leaves the command
                // before the modal closes.
                IsLoading = false;
            }
            _viewManager.CloseModal(this, true);
        });
    }
}
