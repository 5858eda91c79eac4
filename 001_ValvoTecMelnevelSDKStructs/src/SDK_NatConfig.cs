/*
 * Configures NAT traversal: enable flag, packet size, a 64-byte server name and port, then two DNS
 * addresses.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs
{
    public struct SDK_NatConfig
    {
        [MarshalAs(UnmanagedType.Bool)]
        public bool bEnable;          // 是否启用
        public int nMTU;                        // 传输包大小
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64, ArraySubType = UnmanagedType.I1)]
        public char[] serverAddr; // NAT服务器名
        /// <summary>
        /// serverPort sits at offset 72, after 4 + 4 + 64 bytes, ahead of the two address structs.
        /// </summary>
        public int serverPort;         // 服务器端口
        public CONFIG_IPAddress dnsSvr1;        // DNS服务器1
        public CONFIG_IPAddress dnsSvr2;        // DNS服务器2
    }
}
