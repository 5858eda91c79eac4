namespace ValvoTec.Model.DeviceSettings.Enums
{
    /// <summary>
    /// Static is 0, the default address mode.
    /// </summary>
    public enum IpModeType
    {
        Static = 0,
        Dhcp = 1
    }
}
