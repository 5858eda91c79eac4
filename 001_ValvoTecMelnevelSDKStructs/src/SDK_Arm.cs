/*
 * A single int, Guard, marshaled as four bytes.
 */
namespace ValvoTec.MelnevelSDK.Structs
{
    public struct SDK_Arm
    {
        public int Guard;
    }
}
