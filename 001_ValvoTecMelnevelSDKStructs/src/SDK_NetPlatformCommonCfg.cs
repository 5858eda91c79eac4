/*
 * Configures a platform registration: int enable and port, then four 64-byte text fields for
 * server name, id, user name and password, and 128 reserved bytes, 392 in all.
 */
using System.Runtime.InteropServices;


//  网络GB28181相关配置参数结构体。
namespace ValvoTec.MelnevelSDK.Structs
{
    public struct SDK_NetPlatformCommonCfg
    {
        /// <summary>
        /// Enable is an int, not a marshaled bool, though both take 4 bytes; any nonzero value
        /// passes through unchanged.
        /// </summary>
        public int Enable; // 是否启用
        public int Port;// 网络主机端口      
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64, ArraySubType = UnmanagedType.I1)]
        public  char[] ServerName;	// 域名
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64, ArraySubType = UnmanagedType.I1)]
        public char[] ID;                                          //平台设备国标id
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64, ArraySubType = UnmanagedType.I1)]
        public char[] UserName;                                //用户名
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64, ArraySubType = UnmanagedType.I1)]
        public char[] Password;                                //密码
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128, ArraySubType = UnmanagedType.I1)]
        public char[] resume;                                 //预留
    }
}
