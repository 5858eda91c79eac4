/*
 * Quality levels are declared from high to low, but the numbers rise with quality: Q10 is 1 and
 * Q100 is 6.
 */
namespace ValvoTec.Model.DeviceSettings.Enums
{
    public enum QualityType
    {
        Q100 = 6,
        Q80 = 5,
        Q60 = 4,
        Q50 = 3,
        Q30 = 2,
        Q10 = 1
    }
}
