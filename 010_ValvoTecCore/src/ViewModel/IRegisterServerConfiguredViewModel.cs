/*
 * Modal view model contract exposing a local IP, a public IP and a connection port, all settable.
 */
using ValvoTec.Core.Wrappers;
using ValvoTec.Model;
using ValvoTec.Model.Devices;

namespace ValvoTec.Core.ViewModel
{
    public interface IRegisterServerConfiguredViewModel : IModalViewModel
    {
        string LocalIP { get; set; }
        string PublicIP { get; set; }
        int ConnectionPort { get; set; }
    }
}
