/*
 * Weeks 1 to 4 take their own numbers; LastWeek is -1 and DisableWeek is 0.
 */
namespace ValvoTec.Model.DeviceSettings.Enums
{
    public enum WeekInMonthType
    {
        DisableWeek = 0,
        FirstWeek = 1,
        SecondWeek = 2,
        ThirdWeek = 3,
        FourthWeek = 4,
        LastWeek = - 1
    }
}
