/*
 * Position and error counters held as C# longs, with a pointer-sized pErrorTime whose width
 * follows the process bitness.
 */
using System;
namespace ValvoTec.MelnevelSDK.Structs
{
    public struct FRAME_POS
    {
        public long nFilePos;
        public long nFrameNum;
        public long nFrameTime;
        public long nErrorFrameNum;
        public IntPtr pErrorTime;
        public long nErrorLostFrameNum;
        public long nErrorFrameSize;
    }
}
