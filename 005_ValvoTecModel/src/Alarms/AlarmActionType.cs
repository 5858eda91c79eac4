/*
 * What an alarm action does; NoActionSelected is 0, so an unset value means no action.
 */
namespace ValvoTec.Model.Alarms
{
    public enum AlarmActionType
    {
        NoActionSelected = 0,
        SendEmail = 1,
        RunAlarm = 2,
        OpenChannel = 3,
        Recording = 4,
        RunPtzPreset = 5,
        PlaySound = 6,
        CustomMessage = 7
    }
}
