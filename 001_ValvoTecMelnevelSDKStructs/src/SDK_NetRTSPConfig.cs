/*
 * Configures RTSP: server and client switches as 4-byte bools, then separate server and client
 * records in that order, each switch matching the record of the same role.
 */
using System.Runtime.InteropServices;


// * 网络RTSP相关配置参数结构体。
namespace ValvoTec.MelnevelSDK.Structs
{
    public struct SDK_NetRTSPConfig
    {
        [MarshalAs(UnmanagedType.Bool)]
        public bool bServer;		        // 内置RTSP服务器是否开启
        [MarshalAs(UnmanagedType.Bool)]
        public bool bClient;		        // 是否启用RTSP客户端
        public SDK_RemoteServerConfig Server;	            // 内置RTSP服务器配置信息
        public SDK_RemoteServerConfig Client;		        // RTSP客户端配置信息
    }

}
