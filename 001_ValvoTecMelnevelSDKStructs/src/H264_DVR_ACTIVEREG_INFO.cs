/*
 * Places a device record between a 64-char serial ID and a 16-char IP buffer, all inline and in
 * that order.
 */
using System.Runtime.InteropServices;
namespace ValvoTec.MelnevelSDK.Structs
{
    public struct H264_DVR_ACTIVEREG_INFO
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public char[] deviceSerialID;
        public H264_DVR_DEVICEINFO deviceInfo;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public char[] IP;
    }
}
