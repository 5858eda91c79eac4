/*
 * Alarm center message kinds: alarm at 0, log at 1.
 */
namespace ValvoTec.MelnevelSDK.Structs
{
    public enum SDK_AlarmCenterMsgType
    {
        SDK_ALARMCENTER_ALARM = 0,
        SDK_ALARMCENTER_LOG = 1,
    }
}
