/*
 * One list entry: a 20-character plate code buffer and 24-character start and end time buffers,
 * all exchanged as characters rather than parsed times.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs
{
    [StructLayout(LayoutKind.Sequential)]
    public struct SDK_LprBlackWhiteList
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
        public char[] pPlateCode;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 24)]
        public char[] pStartTime;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 24)]
        public char[] pEndTime;
    }
}
