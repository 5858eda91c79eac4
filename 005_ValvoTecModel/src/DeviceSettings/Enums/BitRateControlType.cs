/*
 * Bit-rate control modes: CBR is 0, VBR is 1.
 */
namespace ValvoTec.Model.DeviceSettings.Enums
{
    public enum BitRateControlType
    {
        CBR = 0,
        VBR = 1
    }
}
