/*
 * Pairs an inline 32-char user name with a user record, in that order.
 */
using System.Runtime.InteropServices;
namespace ValvoTec.MelnevelSDK.Structs
{
    public struct CONF_MODIFYUSER
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public char[] UserName;
        public USER_INFO User;
    }
}
