/*
 * Describes a file entry: a channel, a size, a 108-char name, begin and end times, a window handle
 * and a stream type.
 */
using System;
using System.Runtime.InteropServices;
namespace ValvoTec.MelnevelSDK.Structs
{
    public struct H264_DVR_FILE_DATA
    {
        public int ch;
        public int size;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 108)]
        public char[] sFileName;
        public SDK_SYSTEM_TIME stBeginTime;
        public SDK_SYSTEM_TIME stEndTime;
        public IntPtr hWnd;
        public int StreamType;
    }
}
