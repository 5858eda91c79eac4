/*
 * Network service settings: addresses, ids, timing values, camera and alarm id buffers with their
 * level tables, then six uint enable flags, all inline.
 */
using System.Runtime.InteropServices;
namespace ValvoTec.MelnevelSDK.Structs
{
    public struct SDK_ASB_NET_VSP_CONFIG
    {
        public bool bCsEnable;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public char[] szCsIP;
        /// <summary>
        /// Ports are signed shorts, so a port above 32767 is stored through an unchecked cast; for
        /// example, 37777 becomes -27759.
        /// </summary>
        public short sCsPort;
        public short sUdpPort;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public char[] szServerNo;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public char[] szServerDn;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public char[] szDeviceNO;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public char[] szConnPass;
        public int iHsIntervalTime;
        public int iRsAgedTime;
        /// <summary>
        /// Together with Alarmid, this 4096-char buffer accounts for 8192 bytes of the struct.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4096)]
        public char[] Camreaid;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public int[] CamreaLevel;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4096)]
        public char[] Alarmid;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public int[] AlarmLevel;
        public uint uiAlarmStateGpinEnable;
        public uint uiAlarmStateLoseEnable;
        public uint uiAlarmStateMotionEnable;
        public uint uiAlarmStateBlindEnable;
        public uint uiAlarmStatePerformanceEnable;
        public uint uiAlarmStateConnectEnable;
    }
}
