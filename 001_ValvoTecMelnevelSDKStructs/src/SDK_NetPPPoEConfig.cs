/*
 * Configures PPPoE: a 4-byte enable flag, the server record, and the address struct last, so its
 * offset depends on the server record's size.
 */
using System.Runtime.InteropServices;


// * 网络PPPOE(ADSL宽带上网)相关配置参数结构体。
namespace ValvoTec.MelnevelSDK.Structs
{
    public struct SDK_NetPPPoEConfig
    {
        [MarshalAs(UnmanagedType.Bool)]
        public bool Enable;                                                // 是否启用。
        public SDK_RemoteServerConfig Server;                                        // 服务器配置 
        public  CONFIG_IPAddress addr;                                                 // PPPoE连接后的IP地址，只读，字符串格式为：xxx.xxx.xxx.xxx
    }
}
