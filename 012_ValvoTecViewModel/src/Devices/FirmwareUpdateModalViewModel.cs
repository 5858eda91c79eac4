/*
 * Shows a device's current firmware version and sends a firmware file the user picks to it through
 * the device service. Setting Device reads the version, and only for an online device. The path
 * comes from an open-file dialog. UpdateCommand checks that the file exists before calling the
 * service, then reports success or failure from the service's boolean result.
 */
using System.IO;
using System.Windows.Input;
using ValvoTec.Core;
using ValvoTec.Core.Service;
using ValvoTec.Core.ViewModel;
using ValvoTec.Model.Devices;
using ValvoTec.ViewModel.Commands;

namespace ValvoTec.ViewModel.Devices
{
    /// <summary>
    /// Updates a device's firmware from a file the user picks; the device's web interface is one
    /// command away.
    /// </summary>
    public class FirmwareUpdateModalViewModel : ModalViewModelBase, IFirmwareUpdateModalViewModel
    {
        private readonly IDeviceService _deviceService;
        private Device _device;
        private string _currentVersion;
        private string _filePath;
        private bool _isUpdating;

        public FirmwareUpdateModalViewModel(IViewManager viewManager, IDeviceService deviceService) : base(viewManager)
        {
            _deviceService = deviceService;
        }

        public override string TitleKey => "UpdateTitle";

        public Device Device
        {
            get => _device;
            set
            {
                _device = value;
                // A null or offline device gets a null version instead of a query to the device.
                CurrentVersion = value != null && value.IsOnline ? _deviceService.GetDeviceFirmwareVersion(value) : null;
                OnPropertyChanged();
            }
        }

        public string CurrentVersion { get => _currentVersion; set { _currentVersion = value; OnPropertyChanged(); } }
        public string FilePath { get => _filePath; set { _filePath = value; OnPropertyChanged(); } }
        public bool IsUpdating { get => _isUpdating; set { _isUpdating = value; OnPropertyChanged(); } }

        /// <summary>
        /// The same Device is passed whether or not it was set.
        /// </summary>
        public ICommand WebInterfaceCommand => new DelegateCommand(o => _viewManager.OpenWebInterface(Device));

        /// <summary>
        /// When the dialog gives null the previous path is kept.
        /// </summary>
        public ICommand SearchFileCommand => new DelegateCommand(o => FilePath = _viewManager.ShowOpenFileDialog("bin", "Firmware") ?? FilePath);

        /// <summary>
        /// Sends the file to the device; a missing file is refused before anything is sent.
        /// </summary>
        public ICommand UpdateCommand => new DelegateCommand(o =>
        {
            // Blank paths and paths to files that do not exist get the same warning, and the
            // service is not called.
            if (string.IsNullOrWhiteSpace(FilePath) || !File.Exists(FilePath))
            {
                _viewManager.ShowWarningMessageModal("UpdateTitle", "UpdateError");
                return;
            }
            // IsUpdating is true only for the duration of this call.
            IsUpdating = true;
            var started = _deviceService.StartFirmwareUpgradeFromFile(Device, FilePath);
            IsUpdating = false;
            // A false result means the service did not start the upgrade, and the error modal is
            // shown instead.
            if (started)
                _viewManager.ShowSuccessModal("UpdateTitle", "Success");
            else
                _viewManager.ShowErrorModal("UpdateTitle", "UpdateError");
        });
    }
}
