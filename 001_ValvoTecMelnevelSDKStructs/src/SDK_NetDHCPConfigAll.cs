/*
 * Holds four SDK_NetDHCPConfig entries inline, 4 × 36 = 144 bytes.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs
{
    public struct SDK_NetDHCPConfigAll
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4, ArraySubType = UnmanagedType.Struct)]
        public  SDK_NetDHCPConfig[] vNetDHCPConfig;
    }
}
