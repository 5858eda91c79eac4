/*
 * Timeline scales numbered from Minutes (0) up to Years (5).
 */
namespace ValvoTec.Core.Enums
{
    public enum TimeLineViewLevel
    {
        Minutes,
        Hours,
        Days,
        Weeks,
        Months,
        Years
    }
}
