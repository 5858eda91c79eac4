/*
 * Six inline uint arrays of 6, 6, 5, 5, 4 and 6 elements. They marshal back to back as 32
 * four-byte values, 128 bytes, from second through year.
 */
using System.Runtime.InteropServices;
namespace ValvoTec.MelnevelSDK.Structs
{
    public struct NEW_NET_TIME
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public uint[] second;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public uint[] minute;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
        public uint[] hour;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
        public uint[] day;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public uint[] month;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public uint[] year;
    }
}
