/*
 * Connection modes numbered 0 to 3, with MainIP as the default.
 */
namespace ValvoTec.Model.Devices
{
    public enum DeviceConnectionMode
    {
        MainIP = 0,
        Domain = 1,
        AlternativeIP = 2,
        CallazoCloud = 3
    }
}
