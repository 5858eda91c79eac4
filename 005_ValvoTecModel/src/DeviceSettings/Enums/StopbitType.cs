/*
 * Stop-bit choices; the values are the implicit 0, 1 and 2, not the bit counts.
 */
namespace ValvoTec.Model.DeviceSettings.Enums
{
    public enum StopbitType
    {
        _1,
        _1_5,
        _2
    }
}
