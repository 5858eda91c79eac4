/*
 * An entry or exit code character followed by a 24-character name buffer.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs
{
    [StructLayout(LayoutKind.Sequential)]
    public struct SDK_LprEntryExitSet
    {
        public char chEntryExit;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 24)]
        public char[] pEntryExitName;
    }
}
