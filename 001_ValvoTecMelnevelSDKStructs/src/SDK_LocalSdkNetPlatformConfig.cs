/*
 * Connection settings for a network platform: an int enable and the ISP choice come first. Four
 * 32-character buffers follow for the server name, ID, user name and password, then the host IP
 * and port. Any value longer than 32 characters cannot fit its buffer.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs
{
    /// <summary>
    /// 本地SDK连接用
    /// </summary>
    public struct SDK_LocalSdkNetPlatformConfig
    {
        public int Enable;
        public int nISP; // 运营商设置
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public char[] sServerName; // 网络服务器域名
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public char[] ID; // 用户ID
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public char[] sUserName; // 用户名
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public char[] sPassword; // 密码
        public CONFIG_IPAddress HostIP; // 服务器IP
        public int port; // 服务器端口号
    }
}
