/*
 * Sunday to Saturday match System.DayOfWeek values 0 to 6; Holiday is 7.
 */
namespace ValvoTec.Core.Enums
{
    public enum DayOfWeekAndHoliday
    {
        Sunday,
        Monday,
        Tuesday,
        Wednesday,
        Thursday,
        Friday,
        Saturday,
        Holiday
    }
}
