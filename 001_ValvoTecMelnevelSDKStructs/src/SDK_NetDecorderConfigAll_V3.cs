/*
 * Holds 64 SDK_NetDigitChnConfig entries inline, 64 × 19356 = 1238784 bytes in one block.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs
{
    public struct SDK_NetDecorderConfigAll_V3
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64, ArraySubType = UnmanagedType.Struct)]
        public  SDK_NetDigitChnConfig[] DigitChnConf;
    }
}
