/*
 * FTP upload settings: an enable flag, the remote server block, a 260-character remote directory
 * buffer and an int maximum file length.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs
{
    /// <summary>
    /// FTP服务配置
    /// </summary>
    public struct SDK_FtpServerConfig
    {
        public bool bEnable;
        public SDK_RemoteServerConfig Server;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 260)]
        public char[] cRemoteDir;
        public int iMaxFileLen;
    }
}
