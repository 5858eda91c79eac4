/*
 * Pairs native header and body pointers with their lengths, plus a result code and an encryption
 * type.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnonexSDK.Structs
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct DemuInfoEx
    {
        /// <summary>
        /// Pointer-sized, so later offsets differ between 32-bit and 64-bit processes.
        /// </summary>
        public nint pHead;
        /// <summary>
        /// pHead数据长度
        /// </summary>
        public int nLen;
        public nint pBody;
        /// <summary>
        /// pBody数据长度
        /// </summary>
        public int nBodyLen;
        /// <summary>
        /// 解密结果，0成功，非0不成功
        /// </summary>
        public int nRet;
        /// <summary>
        /// 登录设备传入的加密方式，0和1是插件登录的，3是SDK自身登录的
        /// </summary>
        public byte nEncryptType;
        /// <summary>
        /// nEncryptType and these 127 bytes make a 128-byte tail.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 127)]
        public byte[] reserved;
    }
}
