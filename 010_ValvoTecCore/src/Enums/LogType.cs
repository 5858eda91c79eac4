/*
 * Operations is zero and Alarms one, so a default means Operations.
 */
namespace ValvoTec.Core.Enums
{
    public enum LogType
    {
        Operations,
        Alarms
    }
}
