/*
 * Declares a modal bound to one device, with a single command for that device's web interface.
 */
using ValvoTec.Model.Devices;
using System.Windows.Input;

namespace ValvoTec.Core.ViewModel
{
    public interface IFirmwareUpdateModalViewModel : IModalViewModel
    {
        Device Device { get; set; }
        ICommand WebInterfaceCommand { get; }
    }
}
