/*
 * Describes 3G dial-up networking: an enable flag and connection type, four 64-byte dial fields,
 * the assigned address, then operator, subnet mask and gateway text and a SIM status flag. The
 * marshaled layout follows field order, with each text field a fixed 64-byte buffer.
 */
using System.Runtime.InteropServices;


// * 网络3G上网配置参数结构体。
namespace ValvoTec.MelnevelSDK.Structs
{
    public struct SDK_Net3GConfig
    {
        [MarshalAs(UnmanagedType.Bool)]
        public bool bEnable;	                                                // 是否启用。
        public int iNetType;                                             // 网络连接方式,目前一般为1,浪潮是2。
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64, ArraySubType = UnmanagedType.I1)]
        public char[] sAPN;                                              // 接入名。联通uninet
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64, ArraySubType = UnmanagedType.I1)]
        public char[] sDialNum;                                           // 拔号中心。*99***1#
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64, ArraySubType = UnmanagedType.I1)]
        public char[] sUserName;                                          //用户名。
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64, ArraySubType = UnmanagedType.I1)]
        public char[] sPassword;                                          //密码。
        /// <summary>
        /// addr begins 264 bytes in, after two 4-byte fields plus four 64-byte buffers; how much
        /// room it takes is set by CONFIG_IPAddress.
        /// </summary>
        public CONFIG_IPAddress addr;                                                  //IP地址
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64, ArraySubType = UnmanagedType.I1)]
        public char[] sOperators;                                     //运营商。
        /// <summary>
        /// Mask and gateway are held as text here, unlike addr, so they are filled character by
        /// character rather than as an address struct.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64, ArraySubType = UnmanagedType.I1)]
        public char[] strSubNetMask;                                  //子掩网码
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64, ArraySubType = UnmanagedType.I1)]
        public char[] strGateWay;                                   //网关
        [MarshalAs(UnmanagedType.Bool)]
        public bool bSIMState;                                       //检测SIM卡状态
    }
}
