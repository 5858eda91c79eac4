/*
 * Modal view model contract holding one editable IpAddressRange and the command that saves it.
 */
using ValvoTec.Model.DeviceSettings;
using System.Windows.Input;

namespace ValvoTec.Core.ViewModel
{
    public interface INewIpFilterModalViewModel : IModalViewModel
    {
        IpAddressRange NewIp { get; set; }
        ICommand SaveCommand { get; }
    }
}
