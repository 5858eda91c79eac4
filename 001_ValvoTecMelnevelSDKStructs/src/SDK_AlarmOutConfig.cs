/*
 * Two ints, output type then status, eight bytes per record.
 */
namespace ValvoTec.MelnevelSDK.Structs
{
    public struct SDK_AlarmOutConfig
    {
        public int nAlarmOutType;
        public int nAlarmOutStatus;
    }
}
