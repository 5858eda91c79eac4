/*
 * IPv6 settings: an enable flag, a 32-character link-local address buffer, 64-character address
 * and gateway buffers, and the prefix length as an int.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs
{
    /// <summary>
    /// IPv6
    /// </summary>
    public struct SDK_IPAddressV6
    {
        public bool bEnable;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public char[] pLocalLinkAddr;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public char[] pAddr;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public char[] pGateway;
        public int iPrefix;
    }
}
