/*
 * Six ints that mark one point in time by year, month, week, weekday, hour and minute.
 */
namespace ValvoTec.MelnevelSDK.Structs
{
    public struct DSTPoint
    {
        public int iYear;
        public int iMonth;
        public int iWeek;
        public int iWeekDay;
        public int Hour;
        public int Minute;
    }
}
