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
    /// Edits the checked devices together (their rows in one grid) and saves each one.
    /// </summary>
    public class EditingMultipleDevicesModalViewModel : ModalViewModelBase, IEditingMultipleDevicesModalViewModel
    {
        private readonly IDeviceService _deviceService;
        private List<Device> _devicesChecked = new List<Device>();

        public EditingMultipleDevicesModalViewModel(IViewManager viewManager, IDeviceService deviceService) : base(viewManager)
        {
            _deviceService = deviceService;
        }

        public override string TitleKey => "EditingMultipleDevices";

        public List<Device> DevicesChecked { get => _devicesChecked; set { _devicesChecked = value ?? new List<Device>(); OnPropertyChanged(); } }

        /// <summary>
        /// A device whose name another device has, or that cannot be stored, is told and the modal
        /// stays open.
        /// </summary>
        public ICommand SaveCommand => new DelegateCommand(o =>
        {
            var failed = new List<string>();
            foreach (var device in DevicesChecked)
            {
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
            else
                _viewManager.CloseModal(this, true);
        });
    }
}
