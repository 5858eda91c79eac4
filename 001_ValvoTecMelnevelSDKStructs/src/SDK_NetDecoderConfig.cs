/*
 * Configures one network decoder link: enable flag, 64-byte user name, password and address, then
 * protocol, port, channel and preview interval as ints, 212 bytes.
 */
using System.Runtime.InteropServices;


// * 网络解码器相关配置参数结构体
namespace ValvoTec.MelnevelSDK.Structs
{
    public struct SDK_NetDecoderConfig
    {
        [MarshalAs(UnmanagedType.Bool)]
        public bool Enable;                                // 是否使能
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64, ArraySubType = UnmanagedType.I1)]
        public char[] UserName;                 // 用户名
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64, ArraySubType  = UnmanagedType.I1)]
        public char [] PassWord;                // 密码
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64, ArraySubType = UnmanagedType.I1)]
        public char[] Address;                // 地址
        /// <summary>
        /// The four ints start at offset 196, after 4 + 3 × 64 bytes.
        /// </summary>
        public int Protocol;                // 远程服务器协议类型
        public int  Port;                // 端口
        public int Channel;                // 预览的通道
        public int Interval;                // 每个通道预览的时间间隔 
    }
}
