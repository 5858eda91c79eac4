/*
 * Inline 128-char name and 12-char date buffers followed by a uint length, 144 bytes under ANSI.
 */
using System.Runtime.InteropServices;
namespace ValvoTec.MelnevelSDK.Structs
{
    public struct I_VERSION_INFO_T
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public char[] name;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
        public char[] date;
        public uint length;
    }
}
