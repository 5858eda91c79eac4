/*
 * Pairs a 4-byte enable flag with the mobile service's remote server record.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs
{
    public struct SDK_NetMoblieConfig
    {
        [MarshalAs(UnmanagedType.Bool)]
        public bool bEnable;// 是否启用
        public SDK_RemoteServerConfig Server;      // 网络主机端口
    }
}
