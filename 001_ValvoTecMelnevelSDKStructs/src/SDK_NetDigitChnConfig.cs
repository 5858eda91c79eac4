/*
 * Configures one digital channel: enable, connection type, tour interval, a connection id,
 * time-check flag, then 32 inline decoder connection records, their count and a resolution flag.
 */
using System.Runtime.InteropServices;


// * 网络解码器相关配置参数结构体 
namespace ValvoTec.MelnevelSDK.Structs
{
    public struct SDK_NetDigitChnConfig
    {
        [MarshalAs(UnmanagedType.Bool)]
        public bool Enable;                                            // 是否启用
        public int ConnType;                                           // 连接类型 1：单画面轮询, 2：抓图
        public int TourIntv;                                           // 轮询间隔时间
        public System.UInt32 SingleConnId;                             // 单画面轮询连接ID
        [MarshalAs(UnmanagedType.Bool)]
        public bool EnCheckTime;                                       // 使用校时信息
        /// <summary>
        /// The 32 records take 32 × 604 = 19328 bytes, so nNetDeorde lands at offset 19348 and the
        /// struct totals 19356; all 32 marshal whatever the count.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32, ArraySubType = UnmanagedType.Struct)]
        public  SDK_NetDecorderConfigV3[] NetDecorderConf;            // ::解码器连接参数
        public int nNetDeorde;                                        // 实际NetDecorderConf结构数
        [MarshalAs(UnmanagedType.Bool)]
        public bool EnSynchResolution;                                // 是否启用跟随终端分辨率
    }
}
