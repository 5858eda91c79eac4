/*
 * Configures a network keyboard: enable flag, 4-byte transport name, listen port, 32-byte protocol
 * name and device address, 48 bytes.
 */
using System.Runtime.InteropServices;


// * SDK_NetKeyboardConfig
// * 远程键盘配置结构体
namespace ValvoTec.MelnevelSDK.Structs
{
    public struct SDK_NetKeyboardConfig
    {
        [MarshalAs(UnmanagedType.Bool)]
        public bool Enable;	  // 是否启用
        /// <summary>
        /// The 4-byte buffer fits three letters plus one more slot, which stays '\0' in a fresh
        /// array.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4, ArraySubType = UnmanagedType.I1)]
        public char[] sTransProtocol;	        // 传输协议，暂时只有TCP ("tcp" or "udp")
        public int ListenPort;	            // 监听端口
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32, ArraySubType = UnmanagedType.I1)]
        public char[] sParserProtocol;      // 键盘协议
        public int deviceaddr;	            // 键盘地址
    }

}
