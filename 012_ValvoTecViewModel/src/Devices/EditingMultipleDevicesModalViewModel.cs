using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using ValvoTec.Core;
using ValvoTec.Core.Service;
using ValvoTec.Core.ViewModel;
using ValvoTec.Model.Devices;
using ValvoTec.ViewModel.Commands;

namespace ValvoTec.ViewModel.Devices
{
    /// <summary>
    /// Edits the checked devices together: each field given (login, port, group) is written to
    /// every one of them.
    /// </summary>
    public class EditingMultipleDevicesModalViewModel : ModalViewModelBase, IEditingMultipleDevicesModalViewModel
    {
        private readonly IDeviceService _deviceService;
        private List<Device> _devicesChecked = new List<Device>();
        private string _userName;
        private string _password;
        private int? _port;
        private DeviceGroup _selectedGroup;

        public EditingMultipleDevicesModalViewModel(IViewManager viewManager, IDeviceService deviceService, IDeviceGroupService deviceGroupService) : base(viewManager)
        {
            _deviceService = deviceService;
            DeviceGroups = deviceGroupService.GetAll();
        }

        public override string TitleKey => "EditingMultipleDevices";

        public List<Device> DevicesChecked { get => _devicesChecked; set { _devicesChecked = value ?? new List<Device>(); OnPropertyChanged(); } }
        public List<DeviceGroup> DeviceGroups { get; }
        public DeviceGroup SelectedGroup { get => _selectedGroup; set { _selectedGroup = value; OnPropertyChanged(); } }
        public string UserName { get => _userName; set { _userName = value; OnPropertyChanged(); } }
        public string Password { get => _password; set { _password = value; OnPropertyChanged(); } }
        public int? Port { get => _port; set { _port = value; OnPropertyChanged(); } }

        public ICommand SaveCommand => new DelegateCommand(o =>
        {
            if (!DevicesChecked.Any())
            {
                _viewManager.ShowWarningMessageModal("WARNING", "SelectDevice");
                return;
            }
            var failed = new List<string>();
            foreach (var checkedDevice in DevicesChecked)
            {
                var device = _deviceService.GetById(checkedDevice.Id) ?? checkedDevice;
                if (!string.IsNullOrEmpty(UserName))
                    device.UserName = UserName;
                if (!string.IsNullOrEmpty(Password))
                    device.Password = Password;
                if (Port.HasValue)
                    device.Port = Port.Value;
                if (SelectedGroup != null)
                    device.DeviceGroup = SelectedGroup;
                try
                {
                    _deviceService.CreateOrUpdate(device);
                }
                catch (System.Exception)
                {
                    failed.Add(device.Name);
                }
            }
            if (failed.Any())
                _viewManager.ShowErrorModal("ErrorTitle", "Settings_Failed_To_Save_Locally", failed, true);
            _viewManager.CloseModal(this, !failed.Any());
        });
    }
}
