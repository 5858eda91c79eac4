/*
 * Lists keyboard capabilities: a count and a flat 1024-byte transport buffer, then a count and a
 * flat 1024-byte parser buffer, 2056 bytes.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs
{
    public struct SDK_NetKeyboardAbility
    {
        public int nTransPNum;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256 * 4, ArraySubType = UnmanagedType.I1)]
        public char[] vTransProtocol;
        public int nParserNum;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32 * 32, ArraySubType = UnmanagedType.I1)]
        public char[] vParserProtocol;
    }

}
