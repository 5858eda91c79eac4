/*
 * An int operation type followed by four short gains, 12 bytes in all.
 */
namespace ValvoTec.MelnevelSDK.Structs
{
    public struct SDK_AWB_ATTR
    {
        public int enOpType;
        public short u16Rgain;
        public short u16Grgain;
        public short u16Gbgain;
        public short u16Bgain;
    }
}
