/*
 * HTTP push settings: a 24-character server address, an int port and timeout, a result push flag
 * with a 128-character push address, and flags for pushing pictures and small pictures.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs
{
    [StructLayout(LayoutKind.Sequential)]
    public struct SDK_LprHttpCommunication
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 24)]
        public char[] pServerAddr;
        public int iPort;
        public int iTimeOut;
        public char chPushResultEnable;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public char[] pPushResultAddr;
        public char chPushPicEnable;
        public char chPushSmallPicEnable;
    }
}
