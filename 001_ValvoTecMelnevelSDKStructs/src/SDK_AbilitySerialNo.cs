/*
 * Two inline 128-char buffers, serial number then product type, 256 bytes under ANSI.
 */
using System.Runtime.InteropServices;
namespace ValvoTec.MelnevelSDK.Structs
{
    public struct SDK_AbilitySerialNo
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public char[] serialNo;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public char[] productType;
    }
}
