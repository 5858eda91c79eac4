namespace ValvoTec.Model.DeviceSettings.Enums
{
    /// <summary>
    /// StaticIp is 0, the default address mode.
    /// </summary>
    public enum IpModeType
    {
        StaticIp = 0,
        DhcpIp = 1
    }
}
