/*
 * Alarm server login settings: an enable flag, a 64-character server name, an int port, and
 * 64-character user name and password buffers.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs
{
    public struct SDK_KaiCongAlarmConfig
    {
        public bool Enable;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public char[] ServerName;

        public int Port;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public char[] UserName;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public char[] Password;
    }
}
