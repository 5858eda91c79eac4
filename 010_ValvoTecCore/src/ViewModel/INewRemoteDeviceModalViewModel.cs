/*
 * Modal view model contract around one RemoteDevice, with a settable bool telling new from
 * existing devices and separate close and save commands.
 */
using ValvoTec.Model.DeviceSettings;
using System.Windows.Input;

namespace ValvoTec.Core.ViewModel
{
    public interface INewRemoteDeviceModalViewModel : IModalViewModel
    {
        RemoteDevice NewDevice { get; set; }
        bool IsDeviceNew { get; set; }
        ICommand CloseCommand { get; }
        ICommand SaveCommand { get; }
    }
}
