using System.Net;
using System.Windows.Input;
using ValvoTec.Core;
using ValvoTec.Core.ViewModel;
using ValvoTec.Model.DeviceSettings;
using ValvoTec.Model.DeviceSettings.Enums;
using ValvoTec.ViewModel.Commands;

namespace ValvoTec.ViewModel.DeviceSettings
{
    /// <summary>
    /// Edits one address or range of the network modal's access filter; an address that does not
    /// parse is refused and the modal stays open.
    /// </summary>
    public class NewIpFilterModalViewModel : ModalViewModelBase, INewIpFilterModalViewModel
    {
        private IpAddressRange _newIp = new IpAddressRange();

        public NewIpFilterModalViewModel(IViewManager viewManager) : base(viewManager)
        {
        }

        public IpAddressRange NewIp
        {
            get { return _newIp; }
            set
            {
                _newIp = value;
                OnPropertyChanged();
            }
        }

        public bool IsRange
        {
            get { return NewIp.IsRange == IpRangeType.RangedIp; }
            set
            {
                NewIp.IsRange = value ? IpRangeType.RangedIp : IpRangeType.SingleIp;
                OnPropertyChanged();
            }
        }

        public ICommand SaveCommand => new DelegateCommand(Save);

        /// <summary>
        /// An IPv6 address, or an IPv4 one written whole (TryParse alone takes "10.1" too).
        /// </summary>
        public static bool IsAddress(string text) => !string.IsNullOrWhiteSpace(text) && IPAddress.TryParse(text.Trim(), out var address)
            && (address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6 || text.Trim().Split('.').Length == 4);

        private void Save(object obj)
        {
            bool valid = NewIp.IsRange == IpRangeType.RangedIp ? IsAddress(NewIp.InitialIp) && IsAddress(NewIp.FinalIp) : IsAddress(NewIp.IpValue);
            if (!valid)
            {
                _viewManager.ShowWarningMessageModal("ERROR", "ERROR_INVALID_FIELD");
                return;
            }
            _viewManager.CloseModal(this, true);
        }
    }
}
