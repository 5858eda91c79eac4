/*
 * Backs a network settings dialog with six tabs picked by SelectedIndex: TCP/IP (0), connection
 * ports (1), DDNS (2), IP filter (3), SMTP e-mail (4) and multicast (5). Each loader reads one
 * group for Device from IDeviceSettingsService into bindable properties, disables its tab while
 * reading and enables it again only when the result is valid; IsUnsupported is set by whichever
 * load last got a result. Apply and Save go through SaveChanges, which copies only the current
 * tab's properties into a fresh NetworkSettings and writes it back. An address change and a port
 * change instead run in tasks that reconnect Device afterwards. The *Old fields hold the TCP/IP
 * values as last read, for change detection and for the restore done when the IP version is
 * switched.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows.Threading;
using ValvoTec.Core;
using ValvoTec.Core.Service;
using ValvoTec.Core.Utils;
using ValvoTec.Core.ViewModel;
using ValvoTec.Model.DeviceSettings;
using ValvoTec.Model.DeviceSettings.Enums;
using ValvoTec.Model.Devices;
using ValvoTec.ViewModel.Commands;

namespace ValvoTec.ViewModel.DeviceSettings
{
    /// <summary>
    /// Device, _viewManager and IsUnsupported come from BaseDeviceSettings. Setters raise change
    /// notifications so the tab views bind straight to the fields below; SelectedIndex and
    /// IpFilterIndex raise them only when the value differs.
    /// </summary>
    public class NetworkModalViewModel : BaseDeviceSettings, INetworkModalViewModel
    {
        private IpModeType _ipMode;
        /// <summary>
        /// Backs the Mac property, which LoadNetworkAndTcpIpSettings fills from the device's
        /// LinkLocalAddress.
        /// </summary>
        private string _ip;
        /// <summary>
        /// Default interface as read with the TCP/IP settings; nothing here edits it, and the
        /// TCP/IP and connection saves send it back as read.
        /// </summary>
        private string _networkInterface;
        private AddressFamily _ipVersion;
        private IpAddressRange _ipDevice;
        private IpAddressRange _ipMask;
        private IpAddressRange _ipGateway;
        private IpAddressRange _primaryDns;
        private IpAddressRange _secondaryDns;
        private IpAddressRange _ipDeviceV6;
        private string _linkLocalAddressV6;
        private IpAddressRange _ipGatewayV6;
        private IpAddressRange _primaryDnsV6;
        private IpAddressRange _secondaryDnsV6;
        /// <summary>
        /// Snapshots of the TCP/IP addresses, built with new IpAddressRange from the live values at
        /// the end of each valid LoadNetworkAndTcpIpSettings. SaveChanges compares _ipDeviceOld
        /// with the form to detect an address change, and the IpVersion setter restores fields from
        /// these.
        /// </summary>
        private IpAddressRange _ipDeviceOld;
        private IpAddressRange _ipMaskOld;
        private IpAddressRange _ipGatewayOld;
        private IpAddressRange _primaryDnsOld;
        private IpAddressRange _secondaryDnsOld;
        private IpAddressRange _ipDeviceV6Old;
        private IpAddressRange _ipGatewayV6Old;
        private IpAddressRange _primaryDnsV6Old;
        private IpAddressRange _secondaryDnsV6old;
        private int _connectionMaxNumber;
        private int _connectionTcpPort;
        private int _connectionUdpPort;
        private int _connectionHttpPort;
        private List<DdnsSettings> _ddnsSettingsList;
        private DdnsSettings _selectedDdnsSettings;
        private List<DdnsServerType> _supportedDdnsServerTypes;
        private DdnsServerType _selectedDdnsServerType;
        private bool _isIpFilterActive;
        private bool _isAllowedIp;
        private ObservableCollection<IpAddressRange> _allowedIpAddresses;
        private ObservableCollection<IpAddressRange> _blockedIpAddresses;
        private bool _isSmtpEnabled;
        private IpAddressRange _smtpAddress;
        private int _smtpPort;
        private bool _smtpAnonymous;
        private string _smtpUser;
        private string _smtpPass;
        private string _smtpSender;
        private CryptographyMethodType _cryptographyMethod;
        private bool _hasAttachment;
        private string _subject;
        private ObservableCollection<string> _smtpRecipients;
        private string _smtpRecipient;
        private string _selectedSmtpRecipient;
        private int _smtpInterval;
        private bool _isSmtpTestEmail;
        private int _smtpTestEmailInterval;
        private bool _isMulticastEnabled;
        private IpAddressRange _multicastAddress;
        private int _multicastPort;
        /// <summary>
        /// Index of the tab in view: 0 TCP/IP, 1 connection, 2 DDNS, 3 IP filter, 4 SMTP, 5
        /// multicast. SaveChanges, ReloadTabs, GetSuccessMessage and the Apply and Save actions all
        /// branch on it.
        /// </summary>
        private int _selectedIndex;
        private int _ipFilterIndex;
        /// <summary>
        /// Tab index last handled by OnTabChangedAction; -1 matches no tab, so the first tab change
        /// always reloads.
        /// </summary>
        private int _shownIndex = -1;
        private bool _isNetworkTcpIpTabEnabled;
        private bool _isNetworkConnectionTabEnabled;
        private bool _isNetworkDdnsTabEnabled;
        private bool _isNetworkIpFilterTabEnabled;
        private bool _isNetworkSmtpTabEnabled;
        private bool _isNetworkMulticastTabEnabled;
        /// <summary>
        /// TCP port as last read by LoadConnectionAndDvripSettings; the connection save builds the
        /// device's old address:port key from it and compares the new port against it.
        /// </summary>
        private int _lcrPort;
        private bool _isHttpPortValid;
        private IDeviceService _deviceService;
        private IDeviceSettingsService _deviceSettingsService;
        /// <summary>
        /// Written by both LoadNetworkAndTcpIpSettings and LoadConnectionAndDvripSettings, so it
        /// holds whichever of the two groups was read last; SaveChanges at index 0 reads its
        /// IpDevice.
        /// </summary>
        private NetworkSettings _tcpIpSettings;
        /// <summary>
        /// Last results read for the DDNS, e-mail and filter tabs; properties are filled from them,
        /// while saves build new NetworkSettings objects.
        /// </summary>
        private NetworkSettings _ddnsSettings;
        private NetworkSettings _emailSettings;
        private NetworkSettings _filterSettings;

        public IpModeType IpMode
        {
            get => _ipMode;
            set
            {
                _ipMode = value;
                OnPropertyChanged(nameof(IpMode));
            }
        }

        /// <summary>
        /// Stores its value in _ip; no other member reads or writes _ip.
        /// </summary>
        public string Mac
        {
            get => _ip;
            set
            {
                _ip = value;
                OnPropertyChanged(nameof(Mac));
            }
        }

        /// <summary>
        /// A new two-item list is built on each read; IPv4 and IPv6 are the only families offered.
        /// </summary>
        public List<AddressFamily> IpVersions => new List<AddressFamily>()
        {
            AddressFamily.InterNetwork,
            AddressFamily.InterNetworkV6
        };

        public AddressFamily IpVersion
        {
            get => _ipVersion;
            set
            {
                // Switching version puts the address fields of the family being left back to their
                // loaded snapshots, dropping unsaved edits there, while the chosen family keeps
                // its current values. Setting the same value skips the reset but still raises all
                // three notifications.
                if (_ipVersion != value)
                {
                    // Example: going from IPv6 to IPv4 resets the four IPv6 fields to the *V6Old
                    // snapshots, and the IPv4 fields keep whatever was typed.
                    if (value == AddressFamily.InterNetwork)
                    {
                        IpDeviceV6 = _ipDeviceV6Old;
                        IpGatewayV6 = _ipGatewayV6Old;
                        PrimaryDnsV6 = _primaryDnsV6Old;
                        SecondaryDnsV6 = _secondaryDnsV6old;
                    }
                    else
                    {
                        IpDevice = _ipDeviceOld;
                        IpMask = _ipMaskOld;
                        IpGateway = _ipGatewayOld;
                        PrimaryDns = _primaryDnsOld;
                        SecondaryDns = _secondaryDnsOld;
                    }
                }
                _ipVersion = value;
                OnPropertyChanged(nameof(IpVersion));
                // IsIPv4 and IsIPv6 are derived from this value, so both are raised with it.
                OnPropertyChanged(nameof(IsIPv4));
                OnPropertyChanged(nameof(IsIPv6));
            }
        }

        public IpAddressRange IpDevice
        {
            get => _ipDevice;
            set
            {
                _ipDevice = value;
                OnPropertyChanged(nameof(IpDevice));
            }
        }

        public IpAddressRange IpMask
        {
            get => _ipMask;
            set
            {
                _ipMask = value;
                OnPropertyChanged(nameof(IpMask));
            }
        }

        public IpAddressRange IpGateway
        {
            get => _ipGateway;
            set
            {
                _ipGateway = value;
                OnPropertyChanged(nameof(IpGateway));
            }
        }

        public IpAddressRange PrimaryDns
        {
            get => _primaryDns;
            set
            {
                _primaryDns = value;
                OnPropertyChanged(nameof(PrimaryDns));
            }
        }

        public IpAddressRange SecondaryDns
        {
            get => _secondaryDns;
            set
            {
                _secondaryDns = value;
                OnPropertyChanged(nameof(SecondaryDns));
            }
        }

        public IpAddressRange IpDeviceV6
        {
            get => _ipDeviceV6;
            set
            {
                _ipDeviceV6 = value;
                OnPropertyChanged(nameof(IpDeviceV6));
                // LinkLocalAddressV6 is raised together with the device address although its own
                // value is not changed here.
                OnPropertyChanged(nameof(LinkLocalAddressV6));
            }
        }

        public string LinkLocalAddressV6
        {
            get => _linkLocalAddressV6;
            set
            {
                _linkLocalAddressV6 = value;
                OnPropertyChanged(nameof(LinkLocalAddressV6));
            }
        }

        public IpAddressRange IpGatewayV6
        {
            get => _ipGatewayV6;
            set
            {
                _ipGatewayV6 = value;
                OnPropertyChanged(nameof(IpGatewayV6));
            }
        }

        public IpAddressRange PrimaryDnsV6
        {
            get => _primaryDnsV6;
            set
            {
                _primaryDnsV6 = value;
                OnPropertyChanged(nameof(PrimaryDnsV6));
            }
        }

        public IpAddressRange SecondaryDnsV6
        {
            get => _secondaryDnsV6;
            set
            {
                _secondaryDnsV6 = value;
                OnPropertyChanged(nameof(SecondaryDnsV6));
            }
        }

        public int ConnectionMaxNumber
        {
            get => _connectionMaxNumber;
            set
            {
                _connectionMaxNumber = value;
                OnPropertyChanged(nameof(ConnectionMaxNumber));
            }
        }

        public int ConnectionTcpPort
        {
            get => _connectionTcpPort;
            set
            {
                _connectionTcpPort = value;
                OnPropertyChanged(nameof(ConnectionTcpPort));
            }
        }

        public int ConnectionUdpPort
        {
            get => _connectionUdpPort;
            set
            {
                _connectionUdpPort = value;
                OnPropertyChanged(nameof(ConnectionUdpPort));
            }
        }

        public int ConnectionHttpPort
        {
            get => _connectionHttpPort;
            set
            {
                _connectionHttpPort = value;
                OnPropertyChanged(nameof(ConnectionHttpPort));
            }
        }

        /// <summary>
        /// Set by LoadConnectionAndDvripSettings from whether the device reported a positive HTTP
        /// port.
        /// </summary>
        public bool IsHttpPortValid
        {
            get => _isHttpPortValid;
            set
            {
                _isHttpPortValid = value;
                OnPropertyChanged(nameof(IsHttpPortValid));
            }
        }

        public List<DdnsSettings> DdnsSettingsList
        {
            get => _ddnsSettingsList;
            set
            {
                _ddnsSettingsList = value;
                OnPropertyChanged(nameof(DdnsSettingsList));
            }
        }

        public DdnsSettings SelectedDdnsSettings
        {
            get => _selectedDdnsSettings;
            set
            {
                _selectedDdnsSettings = value;
                OnPropertyChanged(nameof(SelectedDdnsSettings));
            }
        }

        public List<DdnsServerType> SupportedDdnsServerTypes
        {
            get => _supportedDdnsServerTypes;
            set
            {
                _supportedDdnsServerTypes = value;
                OnPropertyChanged(nameof(SupportedDdnsServerTypes));
            }
        }

        public DdnsServerType SelectedDdnsServerType
        {
            get => _selectedDdnsServerType;
            set
            {
                _selectedDdnsServerType = value;
                // Takes the first DdnsSettings whose server type matches, or null when the list
                // has none of that type. It reads DdnsSettingsList, so the DDNS tab must have been
                // loaded before this setter runs.
                SelectedDdnsSettings = DdnsSettingsList.FirstOrDefault(s => s.DdnsServerType == _selectedDdnsServerType);
                OnPropertyChanged(nameof(SelectedDdnsServerType));
                // Both visibility flags depend on the server type, so they are raised with it.
                OnPropertyChanged(nameof(CallazoServerVisibility));
                OnPropertyChanged(nameof(CommonServerVisibility));
            }
        }

        /// <summary>
        /// True only for DdnsServerType.Callazo; CommonServerVisibility is its exact negation, so
        /// exactly one of the two is true.
        /// </summary>
        public bool CallazoServerVisibility => _selectedDdnsServerType == DdnsServerType.Callazo;

        public bool CommonServerVisibility => _selectedDdnsServerType != DdnsServerType.Callazo;

        public bool IsIpFilterActive
        {
            get => _isIpFilterActive;
            set
            {
                _isIpFilterActive = value;
                OnPropertyChanged(nameof(IsIpFilterActive));
            }
        }

        public bool IsAllowedIp
        {
            get => _isAllowedIp;
            set
            {
                _isAllowedIp = value;
                OnPropertyChanged(nameof(IsAllowedIp));
            }
        }

        public ObservableCollection<IpAddressRange> AllowedIpAddresses
        {
            get => _allowedIpAddresses;
            set
            {
                _allowedIpAddresses = value;
                OnPropertyChanged(nameof(AllowedIpAddresses));
            }
        }

        public ObservableCollection<IpAddressRange> BlockedIpAddresses
        {
            get => _blockedIpAddresses;
            set
            {
                _blockedIpAddresses = value;
                OnPropertyChanged(nameof(BlockedIpAddresses));
            }
        }

        public bool IsSmtpEnabled
        {
            get => _isSmtpEnabled;
            set
            {
                _isSmtpEnabled = value;
                OnPropertyChanged(nameof(IsSmtpEnabled));
            }
        }

        public IpAddressRange SmtpAddress
        {
            get => _smtpAddress;
            set
            {
                _smtpAddress = value;
                OnPropertyChanged(nameof(SmtpAddress));
            }
        }

        public int SmtpPort
        {
            get => _smtpPort;
            set
            {
                _smtpPort = value;
                OnPropertyChanged(nameof(SmtpPort));
            }
        }

        public bool IsSmtpAnonymous
        {
            get => _smtpAnonymous;
            set
            {
                _smtpAnonymous = value;
                OnPropertyChanged(nameof(IsSmtpAnonymous));
            }
        }

        public string SmtpUser
        {
            get => _smtpUser;
            set
            {
                _smtpUser = value;
                OnPropertyChanged(nameof(SmtpUser));
            }
        }

        public string SmtpPass
        {
            get => _smtpPass;
            set
            {
                _smtpPass = value;
                OnPropertyChanged(nameof(SmtpPass));
            }
        }

        public string SmtpSender
        {
            get => _smtpSender;
            set
            {
                _smtpSender = value;
                OnPropertyChanged(nameof(SmtpSender));
            }
        }

        public CryptographyMethodType CryptographyMethod
        {
            get => _cryptographyMethod;
            set
            {
                _cryptographyMethod = value;
                OnPropertyChanged(nameof(CryptographyMethod));
            }
        }

        public bool HasAttachment
        {
            get => _hasAttachment;
            set
            {
                _hasAttachment = value;
                OnPropertyChanged(nameof(HasAttachment));
            }
        }

        public string Subject
        {
            get => _subject;
            set
            {
                _subject = value;
                OnPropertyChanged(nameof(Subject));
            }
        }

        public ObservableCollection<string> SmtpRecipients
        {
            get => _smtpRecipients;
            set
            {
                _smtpRecipients = value;
                OnPropertyChanged(nameof(SmtpRecipients));
            }
        }

        /// <summary>
        /// SmtpRecipient is the text typed for a new address; SelectedSmtpRecipient is the list
        /// entry that RemoveRecipientCommandAction removes.
        /// </summary>
        public string SmtpRecipient
        {
            get => _smtpRecipient;
            set
            {
                _smtpRecipient = value;
                OnPropertyChanged(nameof(SmtpRecipient));
            }
        }

        public string SelectedSmtpRecipient
        {
            get => _selectedSmtpRecipient;
            set
            {
                _selectedSmtpRecipient = value;
                OnPropertyChanged(nameof(SelectedSmtpRecipient));
            }
        }

        public int SmtpInterval
        {
            get => _smtpInterval;
            set
            {
                _smtpInterval = value;
                OnPropertyChanged(nameof(SmtpInterval));
            }
        }

        public bool IsSmtpTestEmail
        {
            get => _isSmtpTestEmail;
            set
            {
                _isSmtpTestEmail = value;
                OnPropertyChanged(nameof(IsSmtpTestEmail));
            }
        }

        public int SmtpTestEmailInterval
        {
            get => _smtpTestEmailInterval;
            set
            {
                _smtpTestEmailInterval = value;
                OnPropertyChanged(nameof(SmtpTestEmailInterval));
            }
        }

        public bool IsMulticastEnabled
        {
            get => _isMulticastEnabled;
            set
            {
                _isMulticastEnabled = value;
                OnPropertyChanged(nameof(IsMulticastEnabled));
            }
        }

        public IpAddressRange MulticastAddress
        {
            get => _multicastAddress;
            set
            {
                _multicastAddress = value;
                OnPropertyChanged(nameof(MulticastAddress));
            }
        }

        public int MulticastPort
        {
            get => _multicastPort;
            set
            {
                _multicastPort = value;
                OnPropertyChanged(nameof(MulticastPort));
            }
        }

        public int SelectedIndex
        {
            get => _selectedIndex;
            set
            {
                // An equal value is ignored, so selecting the same tab again raises no
                // notification.
                if (value != _selectedIndex)
                {
                    _selectedIndex = value;
                    OnPropertyChanged(nameof(SelectedIndex));
                }
            }
        }

        public int IpFilterIndex
        {
            get => _ipFilterIndex;
            set
            {
                if (value != _ipFilterIndex)
                {
                    _ipFilterIndex = value;
                    OnPropertyChanged(nameof(IpFilterIndex));
                }
            }
        }

        public bool IsNetworkTcpIpTabEnabled
        {
            get => _isNetworkTcpIpTabEnabled;
            set
            {
                _isNetworkTcpIpTabEnabled = value;
                OnPropertyChanged(nameof(IsNetworkTcpIpTabEnabled));
                // IsSelectedTabEnabled is derived from the six tab flags, so each flag setter
                // raises it too.
                OnPropertyChanged(nameof(IsSelectedTabEnabled));
            }
        }

        public bool IsNetworkConnectionTabEnabled
        {
            get => _isNetworkConnectionTabEnabled;
            set
            {
                _isNetworkConnectionTabEnabled = value;
                OnPropertyChanged(nameof(IsNetworkConnectionTabEnabled));
                OnPropertyChanged(nameof(IsSelectedTabEnabled));
            }
        }

        public bool IsNetworkDdnsTabEnabled
        {
            get => _isNetworkDdnsTabEnabled;
            set
            {
                _isNetworkDdnsTabEnabled = value;
                OnPropertyChanged(nameof(IsNetworkDdnsTabEnabled));
                OnPropertyChanged(nameof(IsSelectedTabEnabled));
            }
        }

        public bool IsNetworkIpFilterTabEnabled
        {
            get => _isNetworkIpFilterTabEnabled;
            set
            {
                _isNetworkIpFilterTabEnabled = value;
                OnPropertyChanged(nameof(IsNetworkIpFilterTabEnabled));
                OnPropertyChanged(nameof(IsSelectedTabEnabled));
            }
        }

        public bool IsNetworkSmtpTabEnabled
        {
            get => _isNetworkSmtpTabEnabled;
            set
            {
                _isNetworkSmtpTabEnabled = value;
                OnPropertyChanged(nameof(IsNetworkSmtpTabEnabled));
                OnPropertyChanged(nameof(IsSelectedTabEnabled));
            }
        }

        public bool IsNetworkMulticastTabEnabled
        {
            get => _isNetworkMulticastTabEnabled;
            set
            {
                _isNetworkMulticastTabEnabled = value;
                OnPropertyChanged(nameof(IsNetworkMulticastTabEnabled));
                OnPropertyChanged(nameof(IsSelectedTabEnabled));
            }
        }

        /// <summary>
        /// True when the tab at the current index is enabled. Indexes 0 to 5 are checked, so any
        /// other value gives false.
        /// </summary>
        public bool IsSelectedTabEnabled
        {
            get
            {
                // && binds tighter than ||, so each line pairs one index with its own flag; e.g.
                // index 3 with IsNetworkIpFilterTabEnabled false gives false even when every other
                // flag is true.
                if (_selectedIndex == 0 && IsNetworkTcpIpTabEnabled ||
                    _selectedIndex == 1 && IsNetworkConnectionTabEnabled ||
                    _selectedIndex == 2 && IsNetworkDdnsTabEnabled ||
                    _selectedIndex == 3 && IsNetworkIpFilterTabEnabled ||
                    _selectedIndex == 4 && IsNetworkSmtpTabEnabled ||
                    _selectedIndex == 5 && IsNetworkMulticastTabEnabled)
                    return true;
                return false;
            }
        }

        /// <summary>
        /// Both are false while IpVersion holds neither family in IpVersions, as with the field's
        /// default value before the first load.
        /// </summary>
        public bool IsIPv4 => IpVersion == AddressFamily.InterNetwork;

        public bool IsIPv6 => IpVersion == AddressFamily.InterNetworkV6;

        /// <summary>
        /// Each read builds a new DelegateCommand around the matching action method; no command
        /// object is kept between reads.
        /// </summary>
        public ICommand ApplyCommand => new DelegateCommand(ApplyCommandAction);

        public ICommand SaveCommand => new DelegateCommand(SaveCommandAction);

        public ICommand OnTabChanged => new DelegateCommand(OnTabChangedAction);

        public ICommand EditAllowedIpEntryCommand => new DelegateCommand(EditAllowedIpEntryCommandAction);

        public ICommand DeleteAllowedIpEntryCommand => new DelegateCommand(DeleteAllowedIpEntryCommandAction);

        public ICommand EditBlockedIpEntryCommand => new DelegateCommand(EditBlockedIpEntryCommandAction);

        public ICommand DeleteBlockedIpEntryCommand => new DelegateCommand(DeleteBlockedIpEntryCommandAction);

        public ICommand NewFilteredIpCommand => new DelegateCommand(NewFilteredIpCommandAction);

        public ICommand AddRecipientCommand => new DelegateCommand(AddRecipientCommandAction);

        public ICommand RemoveRecipientCommand => new DelegateCommand(RemoveRecipientCommandAction);

        public ICommand SendTestMailCommand => new DelegateCommand(SendTestMailCommandAction);

        public NetworkModalViewModel(
            IViewManager viewManager,
            IDeviceSettingsService deviceSettingsService,
            IDeviceService deviceService)
            : base(viewManager, deviceSettingsService)
        {
            // Fields are set directly, so no notifications fire during construction; all six tabs
            // start enabled until a loader disables one while reading it.
            _isNetworkTcpIpTabEnabled = true;
            _isNetworkConnectionTabEnabled = true;
            _isNetworkDdnsTabEnabled = true;
            _isNetworkIpFilterTabEnabled = true;
            _isNetworkSmtpTabEnabled = true;
            _isNetworkMulticastTabEnabled = true;

            // The view is marked busy at construction; nothing is read from the device until Load
            // is called.
            _viewManager.SetBusy();
            _deviceSettingsService = deviceSettingsService;
            _deviceService = deviceService;
        }

        public override void Load()
        {
            base.Load();
            // Only the TCP/IP tab is read after base.Load; the other tabs are read when
            // OnTabChangedAction reloads them.
            LoadNetworkAndTcpIpSettings();
        }

        private bool IsIpV4Setting()
        {
            List<string> errors = new List<string>();

            if (!string.IsNullOrEmpty(IpDeviceV6.IpValue) && !IPAddress.TryParse(IpDeviceV6.IpValue, out IPAddress ipDeviceV6))
                errors.Add($"{Labels.ERROR_IP_DEVICE_v6}");
            if (!string.IsNullOrEmpty(IpGatewayV6.IpValue) && !IPAddress.TryParse(IpGatewayV6.IpValue, out IPAddress ipGatewayV6))
                errors.Add($"{Labels.ERROR_IP_GATEWAY_V6}");
            if (!string.IsNullOrEmpty(PrimaryDnsV6.IpValue) && !IPAddress.TryParse(PrimaryDnsV6.IpValue, out IPAddress primaryDnsV6))
                errors.Add($"{Labels.PRIMARY_DNS_ERROR_MESSAGE_V6}");
            if (!string.IsNullOrEmpty(SecondaryDnsV6.IpValue) && !IPAddress.TryParse(SecondaryDnsV6.IpValue, out IPAddress secondaryDnsV6))
                errors.Add($"{Labels.SECONDARY_DNS_ERROR_MESSAGE_V6}");

            if (errors.Count == 0)
                return true;

            _viewManager.ShowErrorModal(Labels.ERROR_INVALID_FIELD, Labels.ADVANCED_VALIDATION_ERRORS, errors);

            return false;
        }

        /// <summary>
        /// Runs in the background save after the device accepted a new address. It reconnects
        /// Device and switches the stored device to the new address only when that reconnect ends
        /// with connection type None or IP or a status other than Connected, and the device was
        /// addressed by the old IP.
        /// </summary>
        private void ChangeIpDevice(string deviceAddress, string oldIp, string newIp)
        {
            _deviceService.DisconnectDevice(Device);
            var connectingTask = _deviceService.ConnectDevice(Device, true);
            // Blocks this thread for at least 5 seconds and until the connect task finishes,
            // whichever is later; the connect result replaces Device.
            Device = Task.Delay(5000).ContinueWith(t => connectingTask.Result).Result;
            if (Device.CurrentConnectionType == ConnectionType.None || Device.CurrentConnectionType == ConnectionType.IP || Device.ConnectionStatus != DeviceConnectionStatus.Connected)
            {
                if (oldIp == deviceAddress)
                {
                    _deviceService.DisconnectDevice(Device);
                    Device.Address = newIp;
                    // Blocks on the reconnect to the new address before the outcome is judged.
                    Device = _deviceService.ConnectDevice(Device, true).Result;
                    // An InvalidCertificate result shows the timeout warning and deletes the
                    // stored device record instead of saving it.
                    if (Device.ConnectionStatus == DeviceConnectionStatus.InvalidCertificate)
                    {
                        _viewManager.ShowWarningMessageModal(Labels.FAILURE_LABEL, Labels.TIMEOUT_WARNING_MESSAGE);
                        _deviceService.Delete(Device.Id);
                        return;
                    }

                    // The new address is stored before the outcome message, so it stays even when
                    // the connection result is then reported as not connected.
                    _deviceService.CreateOrUpdate(Device);

                    // && binds tighter than ||: this reads None, or IP, or neither Connected nor
                    // Pending, so a Pending status on another connection type counts as success
                    // and closes the dialog.
                    if (Device.CurrentConnectionType == ConnectionType.None || Device.CurrentConnectionType == ConnectionType.IP || Device.ConnectionStatus != DeviceConnectionStatus.Connected && Device.ConnectionStatus != DeviceConnectionStatus.Pending)
                        _viewManager.ShowMessageModal(Labels.CONNECTION_STATUS, Device.ConnectionStatus.ToString());
                    else
                        _viewManager.ShowWarningMessageModal(Labels.SUCCESS_LABEL, Labels.IP_CHANGE_SUCCESS_MESSAGE,
                            b => _viewManager.CloseModal(this, true));
                }
                else if (Device.ConnectionStatus == DeviceConnectionStatus.Connected || Device.ConnectionStatus == DeviceConnectionStatus.Pending)
                    _viewManager.ShowMessageModal(Labels.ERROR_LABEL, Labels.IP_CHANGE_FAILURE_MESSAGE);
            }
            else if (Device.ConnectionStatus != DeviceConnectionStatus.Connected && Device.ConnectionStatus != DeviceConnectionStatus.Pending)
                _viewManager.ShowWarningMessageModal(Labels.FAILURE_LABEL, Labels.FAILED_TO_ACCESS_DEVICE_MESSAGE);
        }

        /// <summary>
        /// Writes only the current tab's values. Tab 0 with an address change and tab 1 start a
        /// task, show a loading modal and return at once; every other path waits for the service
        /// call, shows a success or failure message and reads the current tab again.
        /// </summary>
        private void SaveChanges()
        {
            _viewManager.SetBusy();

            bool success = false;

            // Only the current tab's fields are filled on this new object; the others keep their
            // default values.
            NetworkSettings networkSettings = new NetworkSettings();

            switch (SelectedIndex)
            {
                case 0:
                    // The interface read at load is passed back unchanged.
                    networkSettings.DefaultInterface = _networkInterface;
                    networkSettings.IpVersion = IpVersion;
                    networkSettings.IpMode = IpMode;
                    networkSettings.IpDevice = IpDevice;
                    networkSettings.IpMask = IpMask;
                    networkSettings.IpGateway = IpGateway;
                    networkSettings.PrimaryDns = PrimaryDns;
                    networkSettings.SecondaryDns = SecondaryDns;
                    networkSettings.IpDeviceV6 = IpDeviceV6;
                    networkSettings.LinkLocalAddressV6 = LinkLocalAddressV6;
                    networkSettings.IpGatewayV6 = IpGatewayV6;
                    networkSettings.PrimaryDnsV6 = PrimaryDnsV6;
                    networkSettings.SecondaryDnsV6 = SecondaryDnsV6;
                    if (_ipDeviceOld.IpValue != networkSettings.IpDevice.IpValue && !string.IsNullOrEmpty(networkSettings.IpDevice.IpValue))
                    {
                        Device device = null;
                        // The duplicate check runs only when the device is known by the loaded IP;
                        // it then looks for another stored device with the new address and the
                        // same port.
                        if (_tcpIpSettings.IpDevice.IpValue.Equals(Device.Address))
                        {
                            _viewManager.Invoke(() => device = _deviceService.GetAll().FirstOrDefault(d => d.Address == networkSettings.IpDevice.IpValue && d.Port == Device.Port), DispatcherPriority.Normal);
                            if (device != null)
                            {
                                _viewManager.ShowWarningMessageModal(Labels.FAILURE_LABEL, Labels.ALREADY_EXISTS_DEVICE);
                                // Returns before any loading modal is shown and without writing
                                // anything to the device.
                                return;
                            }
                        }

                        // SetNetworkSettings and ChangeIpDevice run in a task started here, since
                        // ChangeIpDevice blocks while it reconnects.
                        var t = Task.Factory.StartNew(() =>
                        {
                            if (_deviceSettingsService.SetNetworkSettings(Device, networkSettings))
                                ChangeIpDevice(Device.Address, _ipDeviceOld.IpValue, networkSettings.IpDevice.IpValue);
                            else
                                _viewManager.ShowWarningMessageModal(Labels.FAILURE_LABEL, Labels.DEVICE_UNSUPPORTED_MESSAGE);
                        });
                        // The loading modal is closed through the dispatcher when the save task
                        // ends or 90 seconds pass, whichever comes first; a save still running at
                        // 90 seconds goes on after the modal closes.
                        Task.WhenAny(t, Task.Delay(90000)).ContinueWith(task => _viewManager.Invoke(() => _viewManager.CloseLoadingModal(), DispatcherPriority.Normal));
                        _viewManager.ShowLoadingModal(Labels.SAVING, Labels.LOADING_LABEL);
                        // Skips the shared result message and ReloadTabs; ChangeIpDevice or the
                        // unsupported warning reports the outcome.
                        return;
                    }
                    // Without an address change the settings are written directly and the shared
                    // result handling after the switch applies.
                    success = _deviceSettingsService.SetNetworkSettings(Device, networkSettings);
                    break;
                case 1:
                    networkSettings.DefaultInterface = _networkInterface;
                    networkSettings.ConnectionMaxNumber = ConnectionMaxNumber;
                    networkSettings.ConnectionTcpPort = ConnectionTcpPort;
                    networkSettings.ConnectionUdpPort = ConnectionUdpPort;
                    networkSettings.ConnectionHttpPort = ConnectionHttpPort;
                    // The port save runs in a task; success is the method's local captured by the
                    // lambda, and all result handling happens inside the task instead of after the
                    // switch.
                    Task.Factory.StartNew(() =>
                    {
                        success = _deviceSettingsService.SetDvripSettings(Device, networkSettings);

                        if (success)
                            _viewManager.ShowWarningMessageModal(Labels.SUCCESS_LABEL, Labels.SERVER_SETTINGS_SUCCESS, (bool b) =>
                            {
                                // These steps run only when the success message is closed: reboot,
                                // disconnect, then bring the stored port up to date.
                                _deviceSettingsService.RebootDevice(Device);
                                _deviceService.DisconnectDevice(Device);
                                if (Device.AddressPortOrSerialNumber == _ipDeviceOld.IpValue + ":" + _lcrPort)
                                {
                                    Device device = null;
                                    // A stored device already at this address with the new TCP
                                    // port is reused as Device.
                                    _viewManager.Invoke(() => device = _deviceService.GetAll().FirstOrDefault(d => d.Address == Device.Address && d.Port == networkSettings.ConnectionTcpPort), DispatcherPriority.Normal);
                                    if (device != null)
                                        Device = device;
                                    else if (networkSettings.ConnectionTcpPort != 0 && _lcrPort != networkSettings.ConnectionTcpPort)
                                    {
                                        // Otherwise the port changes in place, but only for a
                                        // non-zero port that differs from the loaded one; e.g.
                                        // 34567 to 37777 stores 37777, while 0 or an unchanged
                                        // port leaves the record as it was.
                                        Device.Port = networkSettings.ConnectionTcpPort;
                                        _deviceService.CreateOrUpdate(Device);
                                    }
                                }
                                // Marked Pending while the device reboots.
                                Device.ConnectionStatus = DeviceConnectionStatus.Pending;

                                // Reconnects after 90 seconds without waiting here; the connect
                                // result then replaces Device.
                                Task.Delay(90000).ContinueWith(task => Device = _deviceService.ConnectDevice(Device, true).Result);
                            });
                        else
                        {
                            _viewManager.ShowWarningMessageModal(Labels.FAILURE_LABEL, Labels.DEVICE_UNSUPPORTED_MESSAGE);
                            // On failure the tab is read again so the form shows the device's
                            // values.
                            ReloadTabs();
                        }
                    }).ContinueWith(t => _viewManager.Invoke(() => _viewManager.CloseLoadingModal(), DispatcherPriority.Normal));
                    // The continuation on the task above closes this modal once the task ends.
                    _viewManager.ShowLoadingModal(Labels.SAVING, Labels.LOADING_LABEL);

                    return;

                case 2:
                    // The whole DDNS list is sent, including entries for server types other than
                    // the selected one.
                    networkSettings.DdnsSettingsList = DdnsSettingsList;
                    success = _deviceSettingsService.SetDdnsSettings(Device, networkSettings);
                    break;
                case 3:
                    networkSettings.IsIpFilterActive = IsIpFilterActive;
                    networkSettings.IsAllowedIp = IsAllowedIp;
                    // ToList gives the settings object plain lists built from the bound
                    // collections.
                    networkSettings.AllowedIpAddresses = AllowedIpAddresses.ToList();
                    networkSettings.BlockedIpAddresses = BlockedIpAddresses.ToList();
                    success = _deviceSettingsService.SetAccessFilterSettings(Device, networkSettings);
                    break;
                case 4:
                    networkSettings.IsSmtpEnabled = IsSmtpEnabled;
                    // Reads the TCP/IP tab from the device again in the middle of the SMTP save;
                    // it changes the TCP/IP properties, _tcpIpSettings and IsUnsupported, not the
                    // SMTP values copied next.
                    LoadNetworkAndTcpIpSettings();
                    networkSettings.SmtpAddress = SmtpAddress;
                    networkSettings.SmtpPort = SmtpPort;
                    networkSettings.IsSmtpAnonymous = IsSmtpAnonymous;
                    networkSettings.SmtpUser = SmtpUser;
                    networkSettings.SmtpPass = SmtpPass;
                    networkSettings.SmtpSender = SmtpSender;
                    networkSettings.CryptographyMethod = CryptographyMethod;
                    networkSettings.HasAttachment = HasAttachment;
                    networkSettings.Subject = Subject;
                    networkSettings.SmtpRecipients = SmtpRecipients.ToList();
                    networkSettings.SmtpInterval = SmtpInterval;
                    // The interval is in minutes, as the adapter reads it; the adapter itself
                    // converts it to the device's seconds, so 5 is sent as 300.
                    networkSettings.SmtpTestEmailInterval = SmtpTestEmailInterval;
                    networkSettings.IsSmtpTestEmail = IsSmtpTestEmail;
                    success = _deviceSettingsService.SetEmailSettings(Device, networkSettings);
                    break;
                case 5:
                    networkSettings.IsMulticastEnabled = IsMulticastEnabled;
                    networkSettings.MulticastAddress = MulticastAddress;
                    networkSettings.MulticastPort = MulticastPort;
                    success = _deviceSettingsService.SetMulticastSettings(Device, networkSettings);
                    break;
            }

            // Shared result for the paths that did not return early: a per-tab success text or the
            // unsupported warning, then the current tab is read again.
            if (success)
                _viewManager.ShowMessageModal(Labels.SUCCESS_LABEL, GetSuccessMessage());
            else
                _viewManager.ShowWarningMessageModal(Labels.FAILURE_LABEL, Labels.DEVICE_UNSUPPORTED_MESSAGE);

            ReloadTabs();
        }

        /// <summary>
        /// Reads tabs 0 to 4 in this order; the multicast tab is read only through ReloadTabs at
        /// index 5.
        /// </summary>
        private void LoadTabs()
        {
            LoadNetworkAndTcpIpSettings();
            LoadConnectionAndDvripSettings();
            LoadDdnsSettings();
            LoadFilterSettings();
            LoadEmailTabSettings();
        }

        /// <summary>
        /// Used only by the shared result step of SaveChanges, so tab 1 and an address change never
        /// reach it; indexes outside 0 to 5 get the generic text.
        /// </summary>
        private string GetSuccessMessage()
        {
            switch (SelectedIndex)
            {
                case 0:
                    return Labels.NETWORK_SETTINGS_SUCCESS;

                case 1:
                    return Labels.DVRIP_SETTINGS_SUCCESS;

                case 2:
                    return Labels.DDNS_SETTINGS_SUCCESS;

                case 3:
                    return Labels.IP_FILTER_SUCCESS;

                case 4:
                    return Labels.EMAIL_SETTINGS_SUCCESS;

                case 5:
                    return Labels.SNMP_SETTINGS_SUCCESS;

                default:
                    return Labels.GENERIC_PROCESS_SUCCESS;
            }
        }

        /// <summary>
        /// Reloads only the current tab from the device. An index outside 0 to 5 reloads every tab.
        /// </summary>
        private void ReloadTabs()
        {
            switch (SelectedIndex)
            {
                case 0:
                    LoadNetworkAndTcpIpSettings();
                    return;
                case 1:
                    LoadConnectionAndDvripSettings();
                    return;
                case 2:
                    LoadDdnsSettings();
                    return;
                case 3:
                    LoadFilterSettings();
                    return;
                case 4:
                    LoadEmailTabSettings();
                    return;
                case 5:
                    LoadMulticastSettings();
                    return;
                default:
                    LoadTabs();
                    return;
            }
        }

        /// <summary>
        /// Disables the TCP/IP tab first and enables it only after every field and snapshot is set.
        /// A null service leaves it disabled without a message, a null result shows a load error,
        /// and an invalid result sets IsUnsupported and returns with the tab disabled and the old
        /// values kept.
        /// </summary>
        private void LoadNetworkAndTcpIpSettings()
        {
            _viewManager.SetBusy();
            IsNetworkTcpIpTabEnabled = false;
            if (_deviceSettingsService != null)
            {
                _tcpIpSettings = _deviceSettingsService.GetNetworkSettings(Device);
                if (_tcpIpSettings != null)
                {
                    // IsUnsupported is shared by all loaders, so it reflects the last group that
                    // returned a result.
                    IsUnsupported = !_tcpIpSettings.IsValid;

                    if (!_tcpIpSettings.IsValid)
                        return;

                    // A null or empty LinkLocalAddress becomes an empty string.
                    Mac = !string.IsNullOrEmpty(_tcpIpSettings.LinkLocalAddress) ? _tcpIpSettings.LinkLocalAddress : string.Empty;
                    // IpVersion is set before the address fields: its setter may restore fields
                    // from the previous snapshots, and the assignments that follow then overwrite
                    // them with the values just read.
                    IpVersion = _tcpIpSettings.IpVersion;
                    IpMode = _tcpIpSettings.IpMode;
                    // Each address is set as a new IpAddressRange built from the loaded value.
                    IpDevice = new IpAddressRange(_tcpIpSettings.IpDevice);
                    IpMask = new IpAddressRange(_tcpIpSettings.IpMask);
                    IpGateway = new IpAddressRange(_tcpIpSettings.IpGateway);
                    PrimaryDns = new IpAddressRange(_tcpIpSettings.PrimaryDns);
                    SecondaryDns = new IpAddressRange(_tcpIpSettings.SecondaryDns);

                    IpDeviceV6 = new IpAddressRange(_tcpIpSettings.IpDeviceV6);
                    LinkLocalAddressV6 = _tcpIpSettings.LinkLocalAddressV6;
                    IpGatewayV6 = new IpAddressRange(_tcpIpSettings.IpGatewayV6);
                    PrimaryDnsV6 = new IpAddressRange(_tcpIpSettings.PrimaryDnsV6);
                    SecondaryDnsV6 = new IpAddressRange(_tcpIpSettings.SecondaryDnsV6);

                    _networkInterface = _tcpIpSettings.DefaultInterface;

                    // Snapshots are taken last, from the properties just set, so they match what
                    // the form shows right after loading.
                    _ipDeviceOld = new IpAddressRange(IpDevice);
                    _ipMaskOld = new IpAddressRange(IpMask);
                    _ipGatewayOld = new IpAddressRange(IpGateway);
                    _primaryDnsOld = new IpAddressRange(PrimaryDns);
                    _secondaryDnsOld = new IpAddressRange(SecondaryDns);

                    _ipDeviceV6Old = new IpAddressRange(IpDeviceV6);
                    _ipGatewayV6Old = new IpAddressRange(IpGatewayV6);
                    _primaryDnsV6Old = new IpAddressRange(PrimaryDnsV6);
                    _secondaryDnsV6old = new IpAddressRange(SecondaryDnsV6);

                    IsNetworkTcpIpTabEnabled = true;
                }
                else
                {
                    _viewManager.ShowErrorModal(Labels.FAILURE_LABEL, Labels.FAILED_TO_LOAD_NETWORK_SETTINGS);
                }
            }
        }

        /// <summary>
        /// Same order as the TCP/IP loader, but its result is stored in _tcpIpSettings too,
        /// replacing the TCP/IP settings held there.
        /// </summary>
        private void LoadConnectionAndDvripSettings()
        {
            _viewManager.SetBusy();
            IsNetworkConnectionTabEnabled = false;

            if (_deviceSettingsService != null)
            {
                _tcpIpSettings = _deviceSettingsService.GetDvripSettings(Device);
                if (_tcpIpSettings != null)
                {
                    IsUnsupported = !_tcpIpSettings.IsValid;

                    if (!_tcpIpSettings.IsValid)
                        return;

                    ConnectionMaxNumber = _tcpIpSettings.ConnectionMaxNumber;
                    ConnectionTcpPort = _tcpIpSettings.ConnectionTcpPort;
                    ConnectionUdpPort = _tcpIpSettings.ConnectionUdpPort;
                    ConnectionHttpPort = _tcpIpSettings.ConnectionHttpPort;
                    // A port of zero or less counts as invalid and the form then shows
                    // Device.HttpPort; e.g. a device reporting 0 with Device.HttpPort 80 shows 80
                    // with IsHttpPortValid false.
                    IsHttpPortValid = ConnectionHttpPort > 0;

                    if (!IsHttpPortValid)
                        ConnectionHttpPort = Device.HttpPort;

                    // Remembers the loaded TCP port for the connection save.
                    _lcrPort = ConnectionTcpPort;
                    IsNetworkConnectionTabEnabled = true;
                }
                else
                {
                    _viewManager.ShowErrorModal(Labels.FAILURE_LABEL, Labels.FAILED_TO_LOAD_SERVER_SETTINGS);
                }
            }
        }

        private void LoadDdnsSettings()
        {
            _viewManager.SetBusy();
            IsNetworkDdnsTabEnabled = false;

            if (_deviceSettingsService != null)
            {
                _ddnsSettings = _deviceSettingsService.GetDdnsSettings(Device);
                if (_ddnsSettings != null)
                {
                    IsUnsupported = !_ddnsSettings.IsValid;

                    if (!_ddnsSettings.IsValid)
                        return;

                    DdnsSettingsList = _ddnsSettings.DdnsSettingsList;

                    // The server types offered are those present in the device's list, in the
                    // list's order.
                    SupportedDdnsServerTypes = _ddnsSettings.DdnsSettingsList.Select(s => s.DdnsServerType).ToList();

                    // Loading leaves SelectedDdnsServerType as it was; the entry for the type
                    // already selected is looked up, giving null when the device has none of that
                    // type.
                    SelectedDdnsSettings = DdnsSettingsList.FirstOrDefault(s => s.DdnsServerType == SelectedDdnsServerType);
                    IsNetworkDdnsTabEnabled = true;
                }
                else
                {
                    _viewManager.ShowErrorModal(Labels.FAILURE_LABEL, Labels.FAILED_TO_LOAD_DDNS_SETTINGS);
                }
            }
        }

        private void LoadFilterSettings()
        {
            _viewManager.SetBusy();
            IsNetworkIpFilterTabEnabled = false;

            if (_deviceSettingsService != null)
            {
                _filterSettings = _deviceSettingsService.GetAccessFilterSettings(Device);
                if (_filterSettings != null)
                {
                    IsUnsupported = !_filterSettings.IsValid;

                    if (!_filterSettings.IsValid)
                        return;

                    IsIpFilterActive = _filterSettings.IsIpFilterActive;
                    IsAllowedIp = _filterSettings.IsAllowedIp;
                    // New collection objects are built for binding, so adding or removing entries
                    // in the view does not change the lists in _filterSettings.
                    AllowedIpAddresses = new ObservableCollection<IpAddressRange>(_filterSettings.AllowedIpAddresses);
                    BlockedIpAddresses = new ObservableCollection<IpAddressRange>(_filterSettings.BlockedIpAddresses);
                    IsNetworkIpFilterTabEnabled = true;
                }
                else
                {
                    _viewManager.ShowErrorModal(Labels.FAILURE_LABEL, Labels.FAILED_TO_LOAD_FILTER_SETTINGS);
                }
            }
        }

        /// <summary>
        /// Unlike the other loaders this sets no busy state and shows no error: a null service, a
        /// null result and an invalid result all end with IsUnsupported true and the tab disabled.
        /// </summary>
        private void LoadMulticastSettings()
        {
            IsNetworkMulticastTabEnabled = false;
            var settings = _deviceSettingsService?.GetMulticastSettings(Device);
            // "?.IsValid != true" maps both a null result and false to unsupported.
            IsUnsupported = settings?.IsValid != true;
            if (IsUnsupported)
                return;
            IsMulticastEnabled = settings.IsMulticastEnabled;
            MulticastAddress = settings.MulticastAddress;
            MulticastPort = settings.MulticastPort;
            IsNetworkMulticastTabEnabled = true;
        }

        /// <summary>
        /// Follows the same disable, read, validate, fill and enable order as the other loaders.
        /// </summary>
        private void LoadEmailTabSettings()
        {
            _viewManager.SetBusy();
            IsNetworkSmtpTabEnabled = false;

            if (_deviceSettingsService != null)
            {
                _emailSettings = _deviceSettingsService.GetEmailSettings(Device);
                if (_emailSettings != null)
                {
                    IsUnsupported = !_emailSettings.IsValid;

                    if (!_emailSettings.IsValid)
                        return;

                    SmtpAddress = _emailSettings.SmtpAddress;
                    SmtpInterval = _emailSettings.SmtpInterval;
                    SmtpPass = _emailSettings.SmtpPass;
                    SmtpPort = _emailSettings.SmtpPort;
                    SmtpSender = _emailSettings.SmtpSender;
                    SmtpUser = _emailSettings.SmtpUser;
                    IsSmtpAnonymous = _emailSettings.IsSmtpAnonymous;
                    IsSmtpEnabled = _emailSettings.IsSmtpEnabled;
                    Subject = _emailSettings.Subject;
                    // Recipients go into a new collection, which the add and remove recipient
                    // actions then edit.
                    SmtpRecipients = new ObservableCollection<string>(_emailSettings.SmtpRecipients);
                    CryptographyMethod = _emailSettings.CryptographyMethod;
                    HasAttachment = _emailSettings.HasAttachment;
                    SmtpTestEmailInterval = _emailSettings.SmtpTestEmailInterval;
                    IsSmtpTestEmail = _emailSettings.IsSmtpTestEmail;
                    IsNetworkSmtpTabEnabled = true;
                }
                else
                {
                    _viewManager.ShowErrorModal(Labels.FAILURE_LABEL, Labels.FAILED_TO_LOAD_EMAIL_SETTINGS);
                }
            }
        }

        /// <summary>
        /// Tab 0 is saved only after the IPv6 fields pass IsIpV4Setting. For tabs 2 to 5 the
        /// current tab is read again after SaveChanges, which has already read it once; tab 1 is
        /// not read again here.
        /// </summary>
        private void ApplyCommandAction(object obj)
        {
            if (SelectedIndex == 0)
            {
                if (IsIpV4Setting())
                    SaveChanges();
            }
            else
            {
                SaveChanges();

                if (SelectedIndex != 1)
                    ReloadTabs();
            }
        }

        /// <summary>
        /// Unlike Apply, the dialog closes after SaveChanges returns even when validation failed;
        /// the background saves of tab 1 and of an address change keep running after it closes.
        /// </summary>
        private void SaveCommandAction(object obj)
        {
            if (SelectedIndex == 0)
            {
                if (IsIpV4Setting())
                    SaveChanges();
            }
            else
                SaveChanges();

            _viewManager.CloseModal(this, true);
        }

        /// <summary>
        /// The view runs this for the IP filter's Permitidos/Bloqueados tabs too: the tab is read again
        /// only when another one was shown, so unsaved edits stay.
        /// </summary>
        private void OnTabChangedAction(object obj)
        {
            // Returning on the same index keeps unsaved edits. E.g. _shownIndex starts at -1, so
            // the first call with index 0 reads tab 0 again after Load already read it.
            if (_shownIndex == SelectedIndex)
                return;
            _shownIndex = SelectedIndex;
            ReloadTabs();
        }

        private void EditAllowedIpEntryCommandAction(object obj)
        {
            if (obj is IpAddressRange IpCurrent)
            {
                // The dialog edits a new IpAddressRange built from the entry; the list changes
                // only on confirm, where the entry found by IndexOf is replaced by the returned
                // range.
                _viewManager.ShowNewIpFilter(new IpAddressRange(IpCurrent), (enable, newIp) =>
                {
                    if (enable)
                    {
                        int index = AllowedIpAddresses.IndexOf(IpCurrent);
                        AllowedIpAddresses[index] = newIp;
                        OnPropertyChanged();
                    }
                });
            }
        }

        private void DeleteAllowedIpEntryCommandAction(object obj)
        {
            if (obj is IpAddressRange IpCurrent)
            {
                // The entry is removed only when the confirmation returns true.
                _viewManager.ShowConfirmationModal("MODAL_SETTINGS_REMOVE_LABEL", Labels.THIS_ENTRY, b =>
                {
                    if (b)
                    {
                        AllowedIpAddresses.Remove(IpCurrent);
                        OnPropertyChanged();
                    }
                });
            }
        }

        private void EditBlockedIpEntryCommandAction(object obj)
        {
            if (obj is IpAddressRange IpCurrent)
            {
                // Same flow as the allowed-list edit, applied to BlockedIpAddresses.
                _viewManager.ShowNewIpFilter(new IpAddressRange(IpCurrent), (enable, newIp) =>
                {
                    if (enable)
                    {
                        int index = BlockedIpAddresses.IndexOf(IpCurrent);
                        BlockedIpAddresses[index] = newIp;
                        OnPropertyChanged();
                    }
                });
            }
        }

        private void DeleteBlockedIpEntryCommandAction(object obj)
        {
            if (obj is IpAddressRange IpCurrent)
            {
                _viewManager.ShowConfirmationModal("MODAL_REMOVE_TITLE", Labels.MODAL_IP_FILTER_REMOVE, b =>
                {
                    if (b)
                    {
                        BlockedIpAddresses.Remove(IpCurrent);
                        OnPropertyChanged();
                    }
                });
            }
        }

        private void NewFilteredIpCommandAction(object obj)
        {
            // A new empty range is handed to the dialog; the callback below adds what comes back.
            _viewManager.ShowNewIpFilter(new IpAddressRange(), NewFilteredIpCommandCallback);
        }

        /// <summary>
        /// A new range goes to the list shown: the allowed list at IpFilterIndex 0, the blocked list
        /// otherwise.
        /// </summary>
        private void NewFilteredIpCommandCallback(bool confirmed, IpAddressRange ipRange)
        {
            if (confirmed)
            {
                if (IpFilterIndex == 0)
                {
                    // The collection is changed in place and its property is raised as well.
                    AllowedIpAddresses.Add(ipRange);
                    OnPropertyChanged(nameof(AllowedIpAddresses));
                }
                else
                {
                    BlockedIpAddresses.Add(ipRange);
                    OnPropertyChanged(nameof(BlockedIpAddresses));
                }
            }
        }

        private void AddRecipientCommandAction(object obj)
        {
            if (string.IsNullOrWhiteSpace(SmtpRecipient))
            {
                _viewManager.ShowWarningMessageModal(Labels.WARNING_LABEL, Labels.EMPTY_EMAIL_FAIL);
                return;
            }
            if (SmtpRecipients.Contains(SmtpRecipient))
            {
                _viewManager.ShowWarningMessageModal(Labels.DUPLICATED_EMAIL, Labels.DUPLICATED_EMAIL_MESSAGE);
                return;
            }
            if (!EmailUtils.IsEmailValid(SmtpRecipient))
            {
                _viewManager.ShowWarningMessageModal(Labels.WARNING_LABEL, Labels.INVALID_EMAIL_FAIL);
                return;
            }
            SmtpRecipients.Add(SmtpRecipient);
            // The input text is cleared only after a successful add.
            SmtpRecipient = "";

            OnPropertyChanged(nameof(SmtpRecipients));
        }

        private void RemoveRecipientCommandAction(object obj)
        {
            // Remove does nothing when SelectedSmtpRecipient is null or not in the list.
            SmtpRecipients.Remove(SelectedSmtpRecipient);
            OnPropertyChanged("RemoveRecipientCommand");
        }

        private void SendTestMailCommandAction(object obj)
        {
            // Only Device is passed, so unsaved SMTP values in the form are not part of the call;
            // the call runs on the calling thread and its result picks the message.
            bool result = _deviceSettingsService.SMTPEmailTest(Device);
            _viewManager.ShowMessageModal(Labels.TEST_EMAIL, result ? Labels.TEST_EMAIL_SUCCESS : Labels.TEST_EMAIL_FAIL);
        }
    }
}
