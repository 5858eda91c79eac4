/*
 * Four int selectors for a channel request, plus a window handle carried as IntPtr.
 */
using System;
namespace ValvoTec.MelnevelSDK.Structs
{
    public struct H264_DVR_CLIENTINFO
    {
        public int nChannel;
        public int nStream;
        public int nMode;
        public int nComType;
        public IntPtr hWnd;
    }
}
