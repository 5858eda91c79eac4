/*
 * Lists supported talk formats in a fixed 64-slot array of DHDEV_TALKDECODE_INFO; only the first
 * nSupportNum slots hold data, and nothing here limits nSupportNum to 64.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnonexSDK.Structs
{
    /// <summary>
    /// 语音对讲格式列表
    /// </summary>
    public struct DHDEV_TALKFORMAT_LIST
    {
        /// <summary>
        /// / 码类型数
        /// </summary>
        public int nSupportNum;
        /// <summary>
        /// 支持的编码类型(nSupportNum指示实际类型数)
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public DHDEV_TALKDECODE_INFO[] type;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public char[] reserved;
    }
}
