/*
 * Describes what happens when an event fires: per-channel bitmasks for recording, tours,
 * snapshots, alarm outputs and matrix outputs, latch times, 64 PTZ links, a schedule and one
 * enable flag per action. Fields are marshaled in declaration order, so adding, removing or
 * reordering one shifts every later field in the native layout.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs
{
    /// <summary>
    /// 事件触发联动结构体
    /// </summary>
    public struct SDK_EventHandler
    {
        /// <summary>
        /// Each 128-element mask uses one bit per channel; with the default ANSI marshaling each
        /// char is one byte, so a mask covers 128 × 8 = 1024 channels.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)] public char[] dwRecord; // 录象通道，1bit对应1个通道
        public int iRecordLatch; // 录象延时(秒)
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)] public char[] dwTour; // 轮巡通道，1bit对应1个通道
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)] public char[] dwSnapShot; // 抓图通道，1bit对应1个通道
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)] public char[] dwAlarmOut; // 报警叠加通道，1bit对应1个通道
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)] public char[] dwMatrix; // 宇音矩阵输出，1bit对应1个输出口
        public int iEventLatch; // 联动持续时间(s)
        public int iAOLatch;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)] public SDK_PtzLinkConfig[] PtzLink;
        public SDK_CONFIG_WORKSHEET schedule;
        /// <summary>
        /// Each bool marshals as a four-byte value by default, so every flag below takes four bytes
        /// in the native layout.
        /// </summary>
        public bool bRecordEn; // 是否启用录象
        public bool bTourEn;
        public bool bSnapEn;
        public bool bAlarmOutEn; // 是否开启报警叠加
        public bool bPtzEn; // 是否启用云台活动
        public bool bTip; // 上传远程终端
        public bool bMail; // 是否发送EMail
        public bool bMessage; // 是否上传报警中心
        public bool bBeep; // 是否蜂鸣
        public bool bVoice; // 语音提示
        public bool bFTP; // 是否上传FTP
        public bool bMatrixEn;
        public bool bLog; // 日志使能
        public bool bMessagetoNet; // 发送信息到网络(手机监控客户端)
        public bool bShowInfo;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)] public char[] dwShowInfoMask; // 不进行录像的通道掩码，但SDK_EVENT_BLIND（视频遮挡报警）外。
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)] public char[] pAlarmInfo;
        public bool bShortMsg; // 发送手机短消息
        public bool bMultimediaMsg;
    }
}
