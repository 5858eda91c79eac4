/*
 * Enabled is 0, so an unset AlarmStatus reads as enabled.
 */
namespace ValvoTec.Model.Alarms
{
    public enum AlarmStatus
    {
        Enabled = 0,
        Disabled = 1
    }
}
