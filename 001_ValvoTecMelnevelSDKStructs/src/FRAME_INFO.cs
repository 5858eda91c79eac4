/*
 * Five C# longs of eight bytes each, so the struct marshals as 40 bytes.
 */
namespace ValvoTec.MelnevelSDK.Structs
{
    public struct FRAME_INFO
    {
        public long nWidth;
        public long nHeight;
        public long nStamp;
        public long nType;
        public long nFrameRate;
    }
}
