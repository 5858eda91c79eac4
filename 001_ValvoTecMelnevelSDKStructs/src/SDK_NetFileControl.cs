/*
 * Pairs an int action code with a 256-byte file name text, 260 bytes.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs
{
    public struct SDK_NetFileControl
    {
        public int iAction;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256, ArraySubType = UnmanagedType.I1)]
        public char[] strfile;
    }
}
