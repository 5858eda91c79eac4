/*
 * Configures one dynamic DNS entry: enable and online flags, a 64-byte key, a 64-byte host name
 * and the server record.
 */
using System.Runtime.InteropServices;


// * SDK_NetDDNSConfig DDNS配置结构体
namespace ValvoTec.MelnevelSDK.Structs
{
    public struct SDK_NetDDNSConfig
    {
        [MarshalAs(UnmanagedType.Bool)]
        public bool Enable;                               								// DDNS使能
        [MarshalAs(UnmanagedType.Bool)]
        public bool Online;                                		// 服务器是否在线
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64, ArraySubType = UnmanagedType.I1)]
        public char[] DDNSKey;                   			// DDNS服务器秘钥
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64, ArraySubType = UnmanagedType.I1)]
        public char[] HostName;                           			// 域名
        /// <summary>
        /// Server begins at offset 136: two 4-byte bools plus two 64-byte buffers.
        /// </summary>
        public SDK_RemoteServerConfig Server;                           	// 所属服务器信息
    }
}
