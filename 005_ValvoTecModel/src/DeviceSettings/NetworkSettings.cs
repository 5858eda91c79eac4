using ValvoTec.Model.DeviceSettings.Enums;
using System.Collections.Generic;
using System.Net.Sockets;

namespace ValvoTec.Model.DeviceSettings
{
    /// <summary>
    /// Holds separate IPv4 and IPv6 groups; IpVersion tells which family the device uses. Addresses
    /// are kept as IpAddressRange so they can bind to the same editors as the filter lists.
    /// </summary>
    public class NetworkSettings : BaseDeviceSettings
    {
        /// <summary>
        /// Defines the mode to obtain the IP address for the device
        /// </summary>
        public IpModeType IpMode { get; set; }

        /// <summary>
        /// This IPv4 link-local address is kept apart from IpDevice; the IPv6 one is
        /// LinkLocalAddressV6.
        /// </summary>
        public string LinkLocalAddress { get; set; }

        /// <summary>
        /// Device physical MAC
        /// </summary>
        public string Mac { get; set; }
        public AddressFamily IpVersion { get; set; }

        #region Ipv4

        /// <summary>
        /// Device IP in string format
        /// </summary>
        public IpAddressRange IpDevice { get; set; }

        /// <summary>
        /// Network mask in string xxx.xxx.xxx.xxx format
        /// </summary>
        public IpAddressRange IpMask { get; set; }

        /// <summary>
        /// Gateway IP in string format
        /// </summary>
        public IpAddressRange IpGateway { get; set; }
        
        /// <summary>
        /// DNS entries use the same range type as other addresses, though only the single form fits
        /// here.
        /// </summary>
        public IpAddressRange PrimaryDns { get; set; }
        public IpAddressRange SecondaryDns { get; set; }

        #endregion

        #region Ipv6

        /// <summary>
        /// There is no IPv6 mask property; only the IPv4 group has IpMask.
        /// </summary>
        public IpAddressRange IpDeviceV6 { get; set; }

        public string LinkLocalAddressV6 { get; set; }
        
        /// <summary>
        /// Gateway IP in string format
        /// </summary>
        public IpAddressRange IpGatewayV6 { get; set; }

        /// <summary>
        /// Primary Dns
        /// </summary>
        public IpAddressRange PrimaryDnsV6 { get; set; }

        /// <summary>
        /// Secondary Dns
        /// </summary>
        public IpAddressRange SecondaryDnsV6 { get; set; }

        #endregion

        /// <summary>
        /// Max amount of concurrent users
        /// </summary>
        public int ConnectionMaxNumber { get; set; }

        /// <summary>
        /// TCP port in number format
        /// </summary>
        public int ConnectionTcpPort { get; set; }

        /// <summary>
        /// UDP port in number format
        /// </summary>
        public int ConnectionUdpPort { get; set; }

        /// <summary>
        /// HTTP port in number format
        /// </summary>
        public int ConnectionHttpPort { get; set; }

        /// <summary>
        /// List of Dynamic DNS Servers
        /// </summary>
        public List<DdnsSettings> DdnsSettingsList { get; set; }

        /// <summary>
        /// Defines if there are denied or allowed IP/DNS addresses
        /// </summary>
        public bool IsIpFilterActive { get; set; }

        /// <summary>
        /// Defines if the list of IP/DNS addresses are allowed or denied
        /// </summary>
        public bool IsAllowedIp { get; set; }

        /// <summary>
        /// List of allowed IP/DNS
        /// </summary>
        public List<IpAddressRange> AllowedIpAddresses { get; set; }

        /// <summary>
        /// List of blocked IP/DNS
        /// </summary>
        public List<IpAddressRange> BlockedIpAddresses { get; set; }

        #region SMTP

        /// <summary>
        /// Defines if the SMTP service is on or off
        /// </summary>
        public bool IsSmtpEnabled { get; set; }

        /// <summary>
        /// SMTP server address
        /// </summary>
        public IpAddressRange SmtpAddress { get; set; }

        /// <summary>
        /// SMTP port
        /// </summary>
        public int SmtpPort { get; set; }

        /// <summary>
        /// If SMTP authentication is Anonymous
        /// </summary>
        public bool IsSmtpAnonymous { get; set; }

        /// <summary>
        /// SMTP login
        /// </summary>
        public string SmtpUser { get; set; }

        /// <summary>
        /// SMTP password
        /// </summary>
        public string SmtpPass { get; set; }

        /// <summary>
        /// SMTP sender
        /// </summary>
        public string SmtpSender { get; set; }

        /// <summary>
        /// SMTP security type
        /// </summary>
        public CryptographyMethodType CryptographyMethod { get; set; }

        /// <summary>
        /// Defines if the mail will has an attachment or not
        /// </summary>
        public bool HasAttachment { get; set; }

        /// <summary>
        /// Defines the subject of a SMTP message
        /// </summary>
        public string Subject { get; set; }

        /// <summary>
        /// List of SMTP recipients
        /// </summary>
        public List<string> SmtpRecipients { get; set; }

        /// <summary>
        /// Interval for each SMTP request
        /// </summary>
        public int SmtpInterval { get; set; }

        /// <summary>
        /// Defines if the test email service is on or not
        /// </summary>
        public bool IsSmtpTestEmail { get; set; }

        /// <summary>
        /// Interval in the test email service
        /// </summary>
        public int SmtpTestEmailInterval { get; set; }

        #endregion

        /// <summary>
        /// Defines if multicast service is up and running
        /// </summary>
        public bool IsMulticastEnabled { get; set; }
        
        /// <summary>
        /// Multicast address in (xxx.xxx.xxx.xxx) format
        /// </summary>
        public IpAddressRange MulticastAddress { get; set; }

        /// <summary>
        /// Multicast port in number format
        /// </summary>
        public int MulticastPort { get; set; }
        
        /// <summary>
        /// This name is free text, read as given.
        /// </summary>
        public string DefaultInterface { get; set; }
    }
}
