/*
 * Configures multimedia messaging: enable flag, 48-byte destination number, 40-byte gateway domain
 * and port, 40-byte MMSC domain and port, 140 bytes.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs
{
    public struct SDK_NetMultimediaMsgCfg
    {
        [MarshalAs (UnmanagedType.Bool)]
        public bool bEnable;	//使渶
        /// <summary>
        /// Text fields of 48 and 40 bytes keep each port 4-aligned, at offsets 92 and 136, so no
        /// padding is added.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 48, ArraySubType = UnmanagedType.I1)]
        public  char[] pDesPhoneNum;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 40, ArraySubType = UnmanagedType.I1)]
        public char[] pGateWayDomain;	//MMSC域名
        public int gateWayPort;	//服务器端输 缺省 80
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 40, ArraySubType = UnmanagedType.I1)]
        public char[] pMmscDomain;
        public int mmscPort;	//服务器端口 缺省 80
    }
}
