/*
 * A single int field, bEnable, so the struct marshals as four bytes.
 */
namespace ValvoTec.MelnevelSDK.Structs
{
    public struct H264_PLAY_Render
    {
        public int bEnable;
    }
}
