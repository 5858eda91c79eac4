/*
 * Configures periodic push to an ARSP service: enable flag, a 64-byte key, push interval, a
 * 64-byte URL, the remote server and an HTTP port.
 */
using System.Runtime.InteropServices;


// * SDK_NetARSPConfig.
// * 网络ARSP相关配置参数结构体。
namespace ValvoTec.MelnevelSDK.Structs
{
    public struct SDK_NetARSPConfig
    {
        [MarshalAs(UnmanagedType.Bool)]
        public bool bEnable;                                        //是否启用。
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64, ArraySubType = UnmanagedType.I1)]
        public char[] sARSPKey;                                //ARSP key
        public int iInterval;                                      //推送信息间隔
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64, ArraySubType = UnmanagedType.I1)]
        public char[] sURL;                                    //URL
        /// <summary>
        /// Server starts at offset 136 (4 + 64 + 4 + 64); nHttpPort follows at whatever offset that
        /// struct's size gives.
        /// </summary>
        public SDK_RemoteServerConfig Server;                                    //服务器配置
        public int nHttpPort;                                    //Http端口
    }
}
