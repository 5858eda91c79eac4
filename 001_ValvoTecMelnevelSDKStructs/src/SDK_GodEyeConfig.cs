/*
 * Broadcast server settings behind an enable flag, with a main and an extra server. Each server is
 * a 64-character name buffer followed by an int port.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs
{
    /// <summary>
    /// 音视频广播服务器配置
    /// </summary>
    public struct SDK_GodEyeConfig
    {
        public bool bEnable;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public char[] MainSeverName;
        public int MainPort;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public char[] ExSeverName;
        public int ExPort;
    }
}
