/*
 * Six ints giving a calendar time from year down to second, one field each.
 */
namespace ValvoTec.MelnevelSDK.Structs
{
    public struct H264_DVR_TIME
    {
        public int dwYear;
        public int dwMonth;
        public int dwDay;
        public int dwHour;
        public int dwMinute;
        public int dwSecond;
    }
}
