/*
 * Configures NTP time sync: a 4-byte enable flag, the server record, then update period and time
 * zone as plain ints.
 */
using System.Runtime.InteropServices;


// * 网络NTP服务器相关配置参数结构体。
namespace ValvoTec.MelnevelSDK.Structs
{
    public struct SDK_NetNTPConfig
    {
        [MarshalAs(UnmanagedType.Bool)]
        public  bool Enable;                                                // 是否启用。
        public SDK_RemoteServerConfig Server;                                        //服务器配置    
        public int UpdatePeriod;                                        // 校时周期，单位分钟。
        public  int TimeZone;                                           //时区
    }
}
