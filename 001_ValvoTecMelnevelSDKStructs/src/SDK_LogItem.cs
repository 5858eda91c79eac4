/*
 * One log entry: type, user and data in fixed 24-, 32- and 68-character buffers, then the
 * SDK_SYSTEM_TIME when it happened and its position index.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs
{
    [StructLayout(LayoutKind.Sequential)]
    public struct SDK_LogItem
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 24)]
        public char[] sType; // 日志类型
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public char[] sUser; // 操作日志的用户,如"admin"
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 68)]
        public char[] sData; // 日志主体数据
        public SDK_SYSTEM_TIME stLogTime; // 发生日志的时间
        public int iLogPosition;
    }
}
