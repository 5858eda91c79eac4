/*
 * Holds five SDK_NetDDNSConfig entries inline as one contiguous block.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs
{
    public struct SDK_NetDDNSConfigALL
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5, ArraySubType = UnmanagedType.Struct)]
        public  SDK_NetDDNSConfig[] ddnsConfig;
    }
}
