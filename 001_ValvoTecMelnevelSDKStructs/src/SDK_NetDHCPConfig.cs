/*
 * Sets DHCP per adapter: a 4-byte enable flag and a 32-byte adapter name, 36 bytes per entry.
 */
using System.Runtime.InteropServices;


// * 网络IP分配(DHCP)相关配置参数结构体。
namespace ValvoTec.MelnevelSDK.Structs
{
    public struct SDK_NetDHCPConfig
    {
        [MarshalAs(UnmanagedType.Bool)]
        public  bool bEnable;                                        //是否启用。
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32, ArraySubType = UnmanagedType.I1)]
        public char[] ifName;            //网络适配器的名称，例如sit0、eth0、ra0、null等。空则获取全部。
    }
}
