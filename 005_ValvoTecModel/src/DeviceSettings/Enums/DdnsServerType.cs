/*
 * DDNS server choices numbered 0 to 3, with Customize last.
 */
namespace ValvoTec.Model.DeviceSettings.Enums
{
    public enum DdnsServerType
    {
        NoIP = 0,
        Dyndns = 1,
        Callazo = 2,
        Customize = 3
    }
}
