using System.Collections.Generic;
using System.Windows.Input;
using ValvoTec.Core;
using ValvoTec.Model.Devices;
using ValvoTec.Model.DeviceSettings;
using ValvoTec.ViewModel.Commands;

namespace ValvoTec.ViewModel.DeviceSettings
{
    /// <summary>
    /// The PTZ actions an alarm sets off, one per channel (preset, tour or pattern and its number),
    /// edited in place; the alarm settings keep a copy to go back to when it is cancelled. 010 has
    /// no interface for it.
    /// </summary>
    public class AlarmSettingsPtzViewModel : ModalViewModelBase
    {
        public AlarmSettingsPtzViewModel(IViewManager viewManager) : base(viewManager)
        {
        }

        public Device Device { get; set; }
        public List<PtzItem> PtzControls { get; set; } = new List<PtzItem>();

        public ICommand SaveCommand => new DelegateCommand(o => _viewManager.CloseModal(this, true));
    }
}
