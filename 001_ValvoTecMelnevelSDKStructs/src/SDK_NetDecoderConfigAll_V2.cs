/*
 * Holds 64 SDK_NetDecoderConfig_V2 blocks inline, 64 × 13572 = 868608 bytes, so each copy moves a
 * large block.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs
{
    public struct SDK_NetDecoderConfigAll_V2
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64, ArraySubType = UnmanagedType.Struct)]
        public  SDK_NetDecoderConfig_V2[] vNetDecoderArray;
    }
}
