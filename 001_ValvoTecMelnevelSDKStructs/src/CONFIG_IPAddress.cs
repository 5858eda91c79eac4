/*
 * Holds three consecutive fields, four one-byte ANSI chars, two ushorts and a uint, for 12 bytes
 * in all.
 */
using System.Runtime.InteropServices;
namespace ValvoTec.MelnevelSDK.Structs
{
    public struct CONFIG_IPAddress
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public char[] c;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public ushort[] s;
        public uint l;
    }
}
