/*
 * A batch of log items in 128 fixed slots; iNumLog tells how many of the slots were filled.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs
{
    [StructLayout(LayoutKind.Sequential)]
    public struct SDK_LogList
    {
        public int iNumLog; // 本次获取到的日志总条数
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public SDK_LogItem[] Logs;
    }
}
