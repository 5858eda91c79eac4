/*
 * Query record holding a channel, a file type, start and end H264_DVR_TIME values, a 32-char name,
 * a window handle and a stream type.
 */
using System;
using System.Runtime.InteropServices;
namespace ValvoTec.MelnevelSDK.Structs
{
    public struct H264_DVR_FINDINFO
    {
        public int nChannelN0;
        public SDK_File_Type nFileType;
        public H264_DVR_TIME startTime;
        public H264_DVR_TIME endTime;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public char[] szFileName;
        public IntPtr hWnd;
        public int StreamType;
    }
}
