/*
 * Pairs an event code with a state code as two ints, 8 bytes.
 */
namespace ValvoTec.MelnevelSDK.Structs
{
    public struct SDK_NetAlarmInfo
    {
        public int iEvent;
        public int iState;
    }
}
