/*
 * Declares the contract for a modal that edits a device's network settings: IPv4 and IPv6
 * addressing, connection limits and ports, DDNS, IP filtering, SMTP mail and multicast. Each area
 * has its own enabled flag, and SelectedIndex, IsSelectedTabEnabled and OnTabChanged track the
 * active tab. Addresses use IpAddressRange, and IpVersion is picked from IpVersions, with IsIPv4
 * and IsIPv6 exposed as read-only results. ApplyCommand and SaveCommand are separate commands.
 */
using ValvoTec.Model.Devices;
using ValvoTec.Model.DeviceSettings;
using ValvoTec.Model.DeviceSettings.Enums;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net.Sockets;
using System.Windows.Input;

namespace ValvoTec.Core.ViewModel
{
    #region Interfaces

    public interface INetworkModalViewModel : IModalViewModel
    {
        IpModeType IpMode { get; set; }
        string Mac { get; set; }
        /// <summary>
        /// AddressFamily comes from System.Net.Sockets, where InterNetwork means IPv4 and
        /// InterNetworkV6 means IPv6.
        /// </summary>
        List<AddressFamily> IpVersions { get; }
        AddressFamily IpVersion { get; set; }
        IpAddressRange IpDevice { get; set; }
        IpAddressRange IpMask { get; set; }
        IpAddressRange IpGateway { get; set; }
        IpAddressRange PrimaryDns { get; set; }
        IpAddressRange SecondaryDns { get; set; }
        IpAddressRange IpDeviceV6 { get; set; }
        /// <summary>
        /// Unlike the other IPv6 fields, this is a plain string rather than an IpAddressRange.
        /// </summary>
        string LinkLocalAddressV6 { get; set; }
        IpAddressRange IpGatewayV6 { get; set; }
        IpAddressRange PrimaryDnsV6 { get; set; }
        IpAddressRange SecondaryDnsV6 { get; set; }

        int ConnectionMaxNumber { get; set; }
        int ConnectionTcpPort { get; set; }
        int ConnectionUdpPort { get; set; }
        int ConnectionHttpPort { get; set; }
        /// <summary>
        /// Get-only; the interface declares no matching validity flag for the TCP or UDP ports.
        /// </summary>
        bool IsHttpPortValid { get; }

        List<DdnsSettings> DdnsSettingsList { get; set; }
        DdnsSettings SelectedDdnsSettings { get; set; }

        List<DdnsServerType> SupportedDdnsServerTypes { get; set; }
        DdnsServerType SelectedDdnsServerType { get; set; }
        /// <summary>
        /// Get-only visibility flags; callers read them, but set only SelectedDdnsServerType and
        /// SelectedDdnsSettings.
        /// </summary>
        bool CallazoServerVisibility { get; }
        bool CommonServerVisibility { get; }

        bool IsIpFilterActive { get; set; }
        /// <summary>
        /// Settable beside IsIpFilterActive; allowed and blocked addresses are kept in two separate
        /// observable collections, each with its own edit and delete command.
        /// </summary>
        bool IsAllowedIp { get; set; }
        ObservableCollection<IpAddressRange> AllowedIpAddresses { get; set; }
        ObservableCollection<IpAddressRange> BlockedIpAddresses { get; set; }

        bool IsSmtpEnabled { get; set; }
        IpAddressRange SmtpAddress { get; set; }
        int SmtpPort { get; set; }
        bool IsSmtpAnonymous { get; set; }
        string SmtpUser { get; set; }
        string SmtpPass { get; set; }
        string SmtpSender { get; set; }
        CryptographyMethodType CryptographyMethod { get; set; }
        bool HasAttachment { get; set; }
        string Subject { get; set; }
        /// <summary>
        /// The recipient list is observable, while SmtpRecipient and SelectedSmtpRecipient are
        /// single strings beside it and beside the add and remove recipient commands.
        /// </summary>
        ObservableCollection<string> SmtpRecipients { get; set; }
        string SmtpRecipient { get; set; }
        string SelectedSmtpRecipient { get; set; }
        int SmtpInterval { get; set; }
        bool IsSmtpTestEmail { get; set; }
        int SmtpTestEmailInterval { get; set; }

        Device Device { get; set; }
        bool IsMulticastEnabled { get; set; }
        IpAddressRange MulticastAddress { get; set; }
        int MulticastPort { get; set; }

        int SelectedIndex { get; set; }
        int IpFilterIndex { get; set; }
        bool IsNetworkTcpIpTabEnabled { get; set; }
        bool IsNetworkConnectionTabEnabled { get; set; }
        bool IsNetworkDdnsTabEnabled { get; set; }
        bool IsNetworkIpFilterTabEnabled { get; set; }
        bool IsNetworkSmtpTabEnabled { get; set; }
        bool IsNetworkMulticastTabEnabled { get; set; }
        bool IsSelectedTabEnabled { get; }
        bool IsIPv4 { get; }
        bool IsIPv6 { get; }

        ICommand ApplyCommand { get; }
        ICommand SaveCommand { get; }
        ICommand OnTabChanged { get; }
        ICommand EditAllowedIpEntryCommand { get; }
        ICommand DeleteAllowedIpEntryCommand { get; }
        ICommand EditBlockedIpEntryCommand { get; }
        ICommand DeleteBlockedIpEntryCommand { get; }
        ICommand NewFilteredIpCommand { get; }
        ICommand AddRecipientCommand { get; }
        ICommand RemoveRecipientCommand { get; }
        ICommand SendTestMailCommand { get; }
    }
    #endregion
}
