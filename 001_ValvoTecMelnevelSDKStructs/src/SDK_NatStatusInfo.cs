/*
 * Reports NAT status as an int plus a 256-byte info text, 260 bytes in all.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs
{
    public struct SDK_NatStatusInfo
    {
        public int iNatStatus;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256, ArraySubType = UnmanagedType.I1)]
        public char[] NatInfoCode;
    }
}
