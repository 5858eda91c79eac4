/*
 * Wraps a single int, iValue, so it marshals as four bytes.
 */
namespace ValvoTec.MelnevelSDK.Structs
{
    public struct SDK_AMIRLearnCode
    {
        public int iValue;
    }
}
