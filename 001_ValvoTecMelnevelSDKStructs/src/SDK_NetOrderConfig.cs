/*
 * Sets network switch-over order: enable flag, count, three SDK_NetLinkOrder entries and four
 * reserved ones, 4 + 4 + 24 + 32 = 64 bytes.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs
{
    public struct SDK_NetOrderConfig
    {
        [MarshalAs(UnmanagedType.Bool)]
        public bool bEnable;
        public int netCount;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3, ArraySubType = UnmanagedType.Struct)]
        public  SDK_NetLinkOrder[] pNetOrder;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4, ArraySubType = UnmanagedType.Struct)]
        public  SDK_NetLinkOrder[] pReserve;
    }
}
