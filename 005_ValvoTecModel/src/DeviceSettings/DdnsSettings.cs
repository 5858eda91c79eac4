/*
 * Holds dynamic DNS settings as plain properties: an on/off switch, server type, address and
 * domain as IpAddressRange values, port, credentials, update interval and two further domain and
 * email strings. Nothing is initialised, so reference members start null.
 */
using ValvoTec.Model.DeviceSettings.Enums;

namespace ValvoTec.Model.DeviceSettings
{
    public class DdnsSettings : BaseDeviceSettings
    {
        public bool IsDdnsActive { get; set; }
        public DdnsServerType DdnsServerType { get; set; }
        public IpAddressRange DdnsIp { get; set; }
        public int DdnsPort { get; set; }
        public IpAddressRange DdnsDomainName { get; set; }
        public string DdnsUser { get; set; }
        public string DdnsPassword { get; set; }

        public int DdnsUpdateInterval { get; set; }

        public string DdnsCallazoDomain { get; set; }
        public string DdnsCallazoEmail { get; set; }
    }
}
