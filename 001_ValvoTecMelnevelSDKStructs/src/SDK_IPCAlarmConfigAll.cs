/*
 * Packs 64 SDK_ALARM_IPCCONFIG entries inline as one fixed block for native calls.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs
{
    public struct SDK_IPCAlarmConfigAll
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public SDK_ALARM_IPCCONFIG[] vAlarmConfigAll;
    }
}
