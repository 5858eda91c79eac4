/*
 * Carries an int count and a flat 24 × 8 = 192-byte name buffer, 196 bytes in all.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs
{
    public struct SDK_MultiVstd
    {
        public int nVstdNum;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 24 * 8, ArraySubType = UnmanagedType.I1)]
        public char[] vVstdName;
    }
}
