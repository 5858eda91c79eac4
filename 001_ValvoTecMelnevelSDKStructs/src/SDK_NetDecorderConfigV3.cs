/*
 * Describes one decoder connection in its third layout: credentials and a 128-byte address,
 * protocol, port, channel and interval, a channel name, device type, stream type, and main and sub
 * RTSP URLs. Every field is fixed-size, so the struct comes to 604 bytes.
 */
using System.Runtime.InteropServices;

// * 网络解码器相关配置参数结构体
namespace ValvoTec.MelnevelSDK.Structs
{
    public struct SDK_NetDecorderConfigV3
    {
        [MarshalAs(UnmanagedType.Bool)]
        public bool Enable;                                // 是否使能
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64, ArraySubType = UnmanagedType.I1)]
        public char[] UserName;                            // 用户名
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64, ArraySubType = UnmanagedType.I1)]
        public char[] PassWord;                            // 密码
        /// <summary>
        /// Address is 128 bytes here but 64 in SDK_NetDecoderConfig, so every later field sits at a
        /// different offset and the two layouts are not interchangeable in memory.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128, ArraySubType = UnmanagedType.I1)]
        public  char[] Address;                             // 地址
        public int Protocol;                               // 远程服务器协议类型
        public int Port;                                   // 端口
        public int Channel;                                // 预览的通道
        public int Interval;                               // 每个通道预览的时间间隔 
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64, ArraySubType = UnmanagedType.I1)]
        public  char[] ConfName;                          // 设备下挂通道名称
        /// <summary>
        /// DevType is a plain int, so codes outside the list beside it are not rejected by this
        /// struct.
        /// </summary>
        public int DevType;                                     // 设备类型及协议 nIpcWorkMode = 0量子设备 gETH = 1 gIPC = 2 gHMB = 3 gLNK = 4 gLNK  = gIPC) gLNKIPC=5 gLNKETH=6 gAHD =7 gTVI =8 gCVI = 9 gCVBS =10 gRTSP=11;
        public int StreamType;                                  // 码流类型
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128, ArraySubType = UnmanagedType.I1)]
        public  char[] MainRtspUrl;                            // 除量子编码器外，主码流的Rtsp地址
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128, ArraySubType = UnmanagedType.I1)]
        public char[] SubRtspUrl;                              // 除量子编码器外，次码流的Rtsp地址
    }
}
