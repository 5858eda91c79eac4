/*
 * Carries one alarm-center message: source host address, channel, type and status codes, a
 * timestamp, then event, serial-number and description text.
 */
using System.Runtime.InteropServices;


// * SDK_NetAlarmCenterMsg
// * 网络报警中心消息结构体
namespace ValvoTec.MelnevelSDK.Structs
{
    public struct SDK_NetAlarmCenterMsg
    {
        public CONFIG_IPAddress HostIP;		                                // 主机IP地址
        public int nChannel;		                                // 报警通道（遮挡、视频丢视、红外报警、动态检测通道为GRS_VIDEO_WIDGET_MAX）
        /// <summary>
        /// nType and nStatus are plain ints, so codes outside the listed sets pass through
        /// unchecked.
        /// </summary>
        public int nType;			                                // 报警类型（动态检测3、遮挡4、视频丢视12、红外报警13、硬盘满14、硬盘错误15、网络断开16、弹出硬盘30、IP冲突31、弹出sd卡102、sd卡满103、sd卡错误104、报警恢复0、网络恢复105、TS报警99）
        public int nStatus;		                                // 报警状态（ 开始 0 恢复 1 报 2）
        public SDK_SYSTEM_TIME Time;			                                // 报警时间
        /// <summary>
        /// The three trailing text buffers take 128 + 32 + 128 = 288 bytes at the end of the
        /// layout.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128, ArraySubType = UnmanagedType.I1)]
        public char[] sEvent;		                                // 报警事件
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32, ArraySubType = UnmanagedType.I1)]
        public char[] sSerialID;	                                // 设备序列号
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128, ArraySubType = UnmanagedType.I1)]
        public char[] sDescrip;		                                // custom describe
    }
}
