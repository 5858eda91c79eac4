/*
 * Connection methods numbered 0 to 4, with Ip as the default 0.
 */
namespace ValvoTec.Model.Devices
{
    public enum DeviceConnectionMethod
    {
        Ip = 0,
        InternetEasy = 1,
        Both = 2,
        RegisterID = 3,
        Wired = 4
    }
}
