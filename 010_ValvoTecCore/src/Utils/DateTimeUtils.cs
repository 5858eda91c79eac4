namespace ValvoTec.Core.Utils
{
    public static class DateTimeUtils
    {
    }
}
