/*
 * Review states for an alarm log; Verified, not Pending, is 0, so an unset status reads as
 * Verified.
 */
namespace ValvoTec.Model.Alarms
{
    public enum AlarmLogStatus
    {
        Verified = 0,
        Pending = 1,
        Analysing = 2,
        False = 3,
        Ignored = 4
    }
}
