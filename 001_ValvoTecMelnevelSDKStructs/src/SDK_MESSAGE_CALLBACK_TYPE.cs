/*
 * Tags callback messages with fixed codes: 1 for alarms, 2 for pushes.
 */
namespace ValvoTec.MelnevelSDK.Structs
{
    public enum SDK_MESSAGE_CALLBACK_TYPE
    {
        ALARM_TYPE = 1,
        PUSH_TYPE = 2
    }
}
