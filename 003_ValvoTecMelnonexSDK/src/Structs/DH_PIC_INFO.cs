/*
 * Locates one picture in a capture buffer by offset and length, with its size, a file path pointer
 * and a point.
 */
using System;
using System.Runtime.InteropServices;

namespace ValvoTec.MelnonexSDK.Structs
{

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
    public struct DH_PIC_INFO
    {
        /// <summary>
        /// 场景大图在抓拍buffer中的偏移(实时事件的场景大图暂不支持) 32位系统该参数返回值有效 64位系统环境可能被截断，取dwOffSet+dwFileLenth > nallocedsize的图片(实时事件的场景大图暂不支持)
        /// </summary>
        public UInt32 dwOffSet;
        public UInt32 dwFileLenth;
        public UInt16 wWidth;
        /// <summary>
        /// 分辨率 绘制车牌框的宽高基于本分辨率)
        /// </summary>
        public UInt16 wHeight;
        /// <summary>
        /// Pack = 1 adds no alignment, so these 4 bytes move pszFilePath from offset 12 to 16,
        /// keeping it 8-byte aligned on 64-bit.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public Byte[] padding1;
        /// <summary>
        /// 压缩性流文件保存路径
        /// IVSS版本使用NET_PIC_INFO_NEW，路径编码使用UCS2-LE
        /// 其他平台版本统一使用DH_PIC_INFO_EX3，路径编码使用UTF8
        /// </summary>
        public IntPtr pszFilePath;
        public byte bIsDetected;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 7)]
        public byte[] bReserved;
        /// <summary>
        /// 车标(相对于完整大图的的坐标,非物体检测的中间画面)
        /// </summary>
        public DH_POINT stuPoint;
        /// <summary>
        /// On 64-bit this brings the size from 36 to 40 bytes.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] padding2;
    }
}
