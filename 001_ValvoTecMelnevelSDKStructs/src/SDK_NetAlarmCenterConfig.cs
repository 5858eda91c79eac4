/*
 * Configures an alarm center connection: enable flag, 64-byte key, the main server, then alarm and
 * log switches.
 */
using System.Runtime.InteropServices;


namespace ValvoTec.MelnevelSDK.Structs
{
    public struct SDK_NetAlarmCenterConfig
    {
        [MarshalAs(UnmanagedType.Bool)]
        public bool bEnable;	                                                // 是否启用
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64, ArraySubType = UnmanagedType.I1)]
        public char[] sAlarmServerKey;                                      // 报警中心key
        public SDK_RemoteServerConfig Server;                                      // 主服务器
        /// <summary>
        /// Both switches after Server marshal as 4-byte integers, so the struct ends with 8 bytes
        /// of flags.
        /// </summary>
        [MarshalAs(UnmanagedType.Bool)]
        public bool bAlarm;                                                        // 是否开启报警
        [MarshalAs(UnmanagedType.Bool)]
        public bool bLog;                                                        // 是否开启log
    }
}
