/*
 * Three inline 32-char buffers for user name, password and new password, sent in that order as 96
 * bytes under default ANSI marshaling.
 */
using System.Runtime.InteropServices;
namespace ValvoTec.MelnevelSDK.Structs
{
    public struct CONF_MODIFY_PSW
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public char[] sUserName;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public char[] Password;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public char[] NewPassword;
    }
}
