/*
 * Configures RTMP streaming: a 4-byte enable flag then one 260-byte text buffer, 264 bytes in all.
 */
using System.Runtime.InteropServices;


// * 网络RTMP相关配置参数结构体。
namespace ValvoTec.MelnevelSDK.Structs
{
    public struct SDK_NetRTMPConfig
    {
        [MarshalAs(UnmanagedType.Bool)]
        public bool bEnable;                                                // 是否启用。
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 260, ArraySubType = UnmanagedType.I1)]
        public char[] Directory;                            // 设备id拉流格式
    }
}
