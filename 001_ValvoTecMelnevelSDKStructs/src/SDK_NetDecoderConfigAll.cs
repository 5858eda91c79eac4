/*
 * Holds 64 SDK_NetDecoderConfig entries inline, 64 × 212 = 13568 bytes.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs
{
    public struct SDK_NetDecoderConfigAll
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64, ArraySubType = UnmanagedType.Struct)]
        public  SDK_NetDecoderConfig[] vNetDecoderConfig;
    }
}
