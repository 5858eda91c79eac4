/*
 * Months start at January = 1, so the values run 1 to 12, matching DateTime.Month.
 */
namespace ValvoTec.Model.DeviceSettings.Enums
{
    public enum MonthType
    {
        January = 1,
        February,
        March,
        April,
        May,
        June,
        July,
        August,
        September,
        October,
        November,
        December
    }
}
