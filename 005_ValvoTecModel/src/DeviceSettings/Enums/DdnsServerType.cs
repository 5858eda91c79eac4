namespace ValvoTec.Model.DeviceSettings.Enums
{
    /// <summary>
    /// Dynamic DNS provider for a device.
    /// </summary>
    public enum DdnsServerType
    {
        NoIpServer = 0,
        DynDnsServer = 1,
        CallazoServer = 2,
        PrivateServer = 3
    }
}
