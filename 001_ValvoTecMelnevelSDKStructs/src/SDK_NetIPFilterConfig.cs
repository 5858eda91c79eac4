/*
 * Holds an enable flag then 64 banned and 64 trusted addresses inline; every slot is marshaled
 * whether used or not.
 */
using System.Runtime.InteropServices;


// * SDK_NetIPFilterConfig
// * 网络IP过滤配置结构体（黑白名单）
namespace ValvoTec.MelnevelSDK.Structs
{
    public struct SDK_NetIPFilterConfig
    {
        [MarshalAs(UnmanagedType.Bool)]
        public bool Enable;	  // 是否启用
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public  CONFIG_IPAddress[] BannedList;// 黑名单列表
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public  CONFIG_IPAddress[] TrustList;// 白名单列表
    }
}
