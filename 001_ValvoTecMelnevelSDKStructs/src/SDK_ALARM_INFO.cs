/*
 * Alarm record: channel, event and status ints, a system time, then 128 chars of extra text
 * inline.
 */
using System.Runtime.InteropServices;
namespace ValvoTec.MelnevelSDK.Structs
{
    public struct SDK_ALARM_INFO
    {
        public int nChannel;
        public int iEvent;
        public int iStatus;
        public SDK_SYSTEM_TIME SysTime;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public char[] pExtInfo;
    }
}
