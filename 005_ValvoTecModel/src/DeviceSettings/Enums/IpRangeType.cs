/*
 * Whether one address or a range is meant: SingleIp 0, RangedIp 1.
 */
namespace ValvoTec.Model.DeviceSettings.Enums
{
    public enum IpRangeType
    {
        SingleIp = 0,
        RangedIp = 1
    }
}
