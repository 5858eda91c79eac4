/*
 * Alarm output control kinds: TypeButton 0, TypeSwitch 1.
 */
namespace ValvoTec.Model.Alarms
{
    public enum AlarmOutputTypes
    {
        TypeButton = 0,
        TypeSwitch = 1
    }
}
