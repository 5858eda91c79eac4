/*
 * Values start at 1, so the default zero value names no member.
 */
namespace ValvoTec.MelnevelSDK.Structs
{
    public enum SDK_AlarmRecType
    {
        SDK_LocalAlarm = 1,
        SDK_MotionDetect = 2,
    }
}
