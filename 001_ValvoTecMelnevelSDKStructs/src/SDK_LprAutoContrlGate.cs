/*
 * Two single-character enable flags, one for the entry and one for the exit.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs
{
    [StructLayout(LayoutKind.Sequential)]
    public struct SDK_LprAutoContrlGate
    {
        public char chEntryEnable;
        public char chExitEnable;
    }
}
