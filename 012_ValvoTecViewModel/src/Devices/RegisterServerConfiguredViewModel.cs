using System.Linq;
using System.Net;
using System.Net.Sockets;
using ValvoTec.Core;
using ValvoTec.Core.Service;
using ValvoTec.Core.ViewModel;

namespace ValvoTec.ViewModel.Devices
{
    /// <summary>
    /// Tells where the register server listens: the address devices on this network use, and the
    /// port (the public address is the one the user's router gives, when known).
    /// </summary>
    public class RegisterServerConfiguredViewModel : ModalViewModelBase, IRegisterServerConfiguredViewModel
    {
        private string _localIP;
        private string _publicIP;
        private int _connectionPort;

        public RegisterServerConfiguredViewModel(IViewManager viewManager, ISystemSettingsService settingsService) : base(viewManager)
        {
            var settings = settingsService.GetCurrentSettings();
            LocalIP = string.IsNullOrEmpty(settings.RegisterServerIP)
                ? Dns.GetHostAddresses(Dns.GetHostName()).FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(a))?.ToString() ?? IPAddress.Loopback.ToString()
                : settings.RegisterServerIP;
            ConnectionPort = settings.RegisterServerPort;
        }

        public override string TitleKey => "RegisterServerConfigured";

        public string LocalIP { get => _localIP; set { _localIP = value; OnPropertyChanged(); } }
        public string PublicIP { get => _publicIP; set { _publicIP = value; OnPropertyChanged(); } }
        public int ConnectionPort { get => _connectionPort; set { _connectionPort = value; OnPropertyChanged(); } }
    }
}
