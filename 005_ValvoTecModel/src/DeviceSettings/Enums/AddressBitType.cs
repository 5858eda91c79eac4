/*
 * Address bit widths whose values equal the bit count, 5 to 8.
 */
namespace ValvoTec.Model.DeviceSettings.Enums
{
    public enum AddressBitType
    {
        _5 = 5,
        SixBits = 6,
        SevenBits = 7,
        EightBits = 8
    }
}
