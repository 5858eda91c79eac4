/*
 * One bool command flag, marshaled as a four-byte value by default.
 */
namespace ValvoTec.MelnevelSDK.Structs
{
    public struct SDK_LprForceTrigRecognize
    {
        public bool bForceRecognizeCmd;
    }
}
