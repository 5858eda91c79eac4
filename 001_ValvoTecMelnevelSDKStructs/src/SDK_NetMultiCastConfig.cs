/*
 * Pairs a 4-byte enable flag with the multicast server record.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs
{
    public struct SDK_NetMultiCastConfig
    {
        [MarshalAs(UnmanagedType.Bool)]
        public  bool Enable;// 是否启用
        public SDK_RemoteServerConfig Server;      // 组播服务器
    }
}
