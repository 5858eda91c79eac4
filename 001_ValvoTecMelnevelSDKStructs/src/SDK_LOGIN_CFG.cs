/*
 * Login credentials for native calls: 32-character user name and password buffers plus an int
 * encryption type. Values longer than 32 characters cannot fit.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs
{
    /// <summary>
    /// 登录参数
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SDK_LOGIN_CFG
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public char[] sUserName;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public char[] sPassword;
        public int iEncryptType;
    }
}
