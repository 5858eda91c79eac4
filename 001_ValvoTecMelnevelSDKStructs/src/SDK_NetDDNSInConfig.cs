/*
 * Reports DDNS state: a 32-byte IP text, an int state at offset 32, and 8 spare bytes, 44 in all.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs
{
    public struct SDK_NetDDNSInConfig
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32, ArraySubType = UnmanagedType.I1)]
        public char[] IP;
        public int state;
        //DDNS连接状态 0:无连接 1:连接中 2:连接成功 
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8, ArraySubType = UnmanagedType.I1)]
        public char[] resv;
    }
}
