/*
 * A single 128-char buffer, marshaled inline as 128 bytes.
 */
using System.Runtime.InteropServices;
namespace ValvoTec.MelnevelSDK.Structs
{
    public struct SDK_AHDEncodeLMask
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public char[] AHDLMask;
    }
}
