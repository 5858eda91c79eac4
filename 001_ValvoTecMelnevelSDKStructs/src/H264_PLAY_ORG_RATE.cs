/*
 * A single int field, bOrgRate, so the struct marshals as four bytes.
 */
namespace ValvoTec.MelnevelSDK.Structs
{
    public struct H264_PLAY_ORG_RATE
    {
        public int bOrgRate;
    }
}
