/*
 * Light control: a work mode and a brightness value as single characters, padded to four
 * characters by two reserved ones.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs
{
    [StructLayout(LayoutKind.Sequential)]
    public struct SDK_LPRLigthControl
    {
        public char workMode;
        public char lighteness;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public char[] resv;
    }
}
