/*
 * Each value equals its rate, so casting to int gives the rate itself; for example, Rate9600 is
 * 9600.
 */
namespace ValvoTec.Model.DeviceSettings.Enums
{
    public enum TransmissionRateType
    {
        _300 = 300,
        _600 = 600,
        Rate1200 = 1200,
        Rate2400 = 2400,
        Rate4800 = 4800,
        Rate9600 = 9600,
        Rate19200 = 19200,
        Rate38400 = 38400,
        Rate57600 = 57600,
        Rate115200 = 115200,
    }
}
