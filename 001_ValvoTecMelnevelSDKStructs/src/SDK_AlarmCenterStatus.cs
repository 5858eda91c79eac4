/*
 * Start is 0 and stop is 1, so the default value is start.
 */
namespace ValvoTec.MelnevelSDK.Structs
{
    public enum SDK_AlarmCenterStatus
    {
        SDK_AC_START = 0,
        SDK_AC_STOP = 1,
    }
}
