/*
 * Four timeline granularities from one hour down to five minutes, numbered 0 to 3.
 */
namespace ValvoTec.View.Controls.Timeline
{
    public enum TimeLevel
    {
        OneHour = 0,
        HalfHour = 1,
        TenMinutes = 2,
        FiveMinutes = 3
    }
}
