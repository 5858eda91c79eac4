/*
 * Four single-byte chars (default Ansi marshaling) and a 120-byte content buffer give one fixed
 * 124-byte block for native calls.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs
{
    public struct SDK_LprLedShowSet
    {
        public char chEnable;
        public char chInterVal;
        public char chLedLine;
        public char chMode;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 120, ArraySubType = UnmanagedType.I1)]
        public char[] pContent;
    }
}
