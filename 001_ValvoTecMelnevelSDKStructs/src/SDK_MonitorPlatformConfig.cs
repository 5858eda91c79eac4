/*
 * Configures a monitoring platform link: an int enable, a 64-byte server name and its port, then
 * 24-, 128- and 128-byte text fields, 352 bytes in all.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs
{
    public struct SDK_MonitorPlatformConfig
    {
        public int Enable;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64, ArraySubType = UnmanagedType.I1)]
        public char[] servname;
        public int port;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 24, ArraySubType = UnmanagedType.I1)]
        public char[] resume;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128, ArraySubType = UnmanagedType.I1)]
        public char[] agentid;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128, ArraySubType = UnmanagedType.I1)]
        public char[] type;
    }
}
