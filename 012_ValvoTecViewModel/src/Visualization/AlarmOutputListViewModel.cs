using System.Collections.Generic;
using System.Windows.Input;
using ValvoTec.Core;
using ValvoTec.Core.Service;
using ValvoTec.Core.ViewModel.Visualization;
using ValvoTec.Model.Devices;
using ValvoTec.ViewModel.Commands;

namespace ValvoTec.ViewModel.Visualization
{
    /// <summary>
    /// A device's alarm outputs: their state as the device reports it, their names, and a command
    /// that turns one on or off.
    /// </summary>
    public class AlarmOutputListViewModel : ModalViewModelBase, IAlarmOutputListViewModel
    {
        private readonly IDeviceService _deviceService;
        private Device _device;

        public AlarmOutputListViewModel(IViewManager viewManager, IDeviceService deviceService) : base(viewManager)
        {
            _deviceService = deviceService;
        }

        public Device Device
        {
            get { return _device; }
            set
            {
                _device = value;
                OnPropertyChanged(string.Empty);
            }
        }

        public List<AlarmChannel> Outputs => Device?.ListAlarmOutputs ?? new List<AlarmChannel>();

        public ICommand RefreshAlarmStatesCommand => new DelegateCommand(o => Load());

        /// <summary>
        /// Keeps the name of the output given as the parameter.
        /// </summary>
        public ICommand SaveNameCommand => new DelegateCommand(o =>
        {
            if (o is AlarmChannel output && !_deviceService.CreateOrUpdate(output))
                _viewManager.ShowWarningMessageModal("ErrorTitle", "Settings_Failed_To_Save_Locally");
        });

        /// <summary>
        /// Switches the output given as the parameter.
        /// </summary>
        public ICommand ActionCommand => new DelegateCommand(o =>
        {
            if (!(o is AlarmChannel output)) return;
            if (!_deviceService.SetAlarmOut(output, !output.State))
                _viewManager.ShowWarningMessageModal("ErrorTitle", "Settings_Failed_To_Save_In_Device");
            Load();
        });

        public override void Load()
        {
            _deviceService.UpdateAlarmOut(Device);
            OnPropertyChanged(string.Empty);
        }
    }
}
