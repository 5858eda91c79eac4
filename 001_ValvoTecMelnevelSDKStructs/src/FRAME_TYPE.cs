/*
 * A buffer pointer and size with frame counters; by default bIsAudio marshals as a four-byte BOOL.
 */
using System;
namespace ValvoTec.MelnevelSDK.Structs
{
    public struct FRAME_TYPE
    {
        public IntPtr pDataBuf;
        public long nSize;
        public long nFrameNum;
        public bool bIsAudio;
        public long nReserved;
    }
}
