/*
 * Carries a device count plus 256 inline SDK_CONFIG_NET_COMMON_V2 records; all 256 marshal
 * whatever the count.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs
{
    public struct SDK_NetDevList
    {
        public  int vNetDevNum;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256, ArraySubType = UnmanagedType.Struct)]
        public  SDK_CONFIG_NET_COMMON_V2[] vNetDevList;		// 每个设备IP地址、MAC地址等相关详细信息
    }
}
