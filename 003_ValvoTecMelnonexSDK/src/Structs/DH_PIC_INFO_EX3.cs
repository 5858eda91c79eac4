using System.Runtime.InteropServices;

namespace ValvoTec.MelnonexSDK.Structs
{
    /// <summary>
    /// 存在调用者分配，文件路径字段分配MAX_PATH
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct DH_PIC_INFO_EX3
    {
        /// <summary>
        /// 场景大图在抓拍buffer中的偏移(实时事件的场景大图暂不支持) 32位系统该参数返回值有效 64位系统环境可能被截断，取 dwOffSet+dwFileLenth > nallocedsize 的图片(实时事件的场景大图暂不支持)
        /// </summary>
        public uint dwOffSet;
        public uint dwFileLenth;
        public ushort wWidth;
        /// <summary>
        /// 分辨率 绘制车牌框的宽高基于本分辨率)
        /// </summary>
        public ushort wHeight;
        /// <summary>
        /// 默认路径: SDK根目录/IvsPictures/暂不支持skyeye
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public char[] szFilePath;
        /// <summary>
        /// 场景大图是否检测出车 (true:已检测到 false:未检测到) 
        /// 绘制车框容错坐标(图片扩大一定的区域)
        /// </summary>
        public byte bIsDetected;
        /// <summary>
        /// bIsDetected and these 11 bytes form a 12-byte tail. The total is a fixed 88 bytes
        /// (4+4+2+2+64+12), with no pointer, so it is the same in 32-bit and 64-bit processes.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 11)]
        public byte[] bReserved;
    }
}
