/*
 * Holds 32 SDK_NetPosConfig entries inline, 32 × 104 = 3328 bytes.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs
{
    public struct SDK_NetPosConfigAll
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32, ArraySubType = UnmanagedType.Struct)]
        public SDK_NetPosConfig[] PosConfig;
    }

}
