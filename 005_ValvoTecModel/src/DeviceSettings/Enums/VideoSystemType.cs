/*
 * Video systems with implicit values PAL 0 and NTSC 1.
 */
namespace ValvoTec.Model.DeviceSettings.Enums
{
    public enum VideoSystemType
    {
        PAL,
        NTSC
    }
}
