/*
 * Holds eight consecutive 16-bit fields, sixteen bytes in total, with day of week placed between
 * month and day.
 */
namespace ValvoTec.MelnevelSDK.Structs;

public struct SYSTEMTIME
{
    public short wYear;

    public short wMonth;

    public short wDayOfWeek;

    public short wDay;

    public short wHour;

    public short wMinute;

    public short wSecond;

    public short wMilliseconds;
}
