/*
 * A single uint, AbilityPram, marshaled as four bytes.
 */
namespace ValvoTec.MelnevelSDK.Structs
{
    public struct SDK_AbilityMask
    {
        public uint AbilityPram;
    }
}
