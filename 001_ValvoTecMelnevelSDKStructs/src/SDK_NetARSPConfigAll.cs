/*
 * Holds five SDK_NetARSPConfig entries inline, marshaled as one contiguous block.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs
{
    public struct SDK_NetARSPConfigAll
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5, ArraySubType = UnmanagedType.Struct)]
        public  SDK_NetARSPConfig[] vNetARSPConfigAll;
    }
}
