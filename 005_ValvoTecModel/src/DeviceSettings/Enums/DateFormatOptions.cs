namespace ValvoTec.Model.DeviceSettings.Enums
{
    /// <summary>
    /// Date field order.
    /// </summary>
    public enum DateFormatOptions
    {
        YearMonthDay = 0,
        MonthDayYear = 1,
        DayMonthYear = 2
    }
}
