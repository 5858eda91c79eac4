using System.Runtime.InteropServices;

namespace ValvoTec.MelnonexSDK.Structs
{
    /// <summary>
    /// 设备编码能力集
    /// </summary>
    public struct DHDEV_DSP_ENCODECAP
    {
        /// <summary>
        /// 制式掩码
        /// </summary>
        public uint dwVideoStandardMask;
        /// <summary>
        /// 分辨率掩码
        /// </summary>
        public uint dwImageSizeMask;
        /// <summary>
        /// 算法掩码
        /// </summary>
        public uint dwEncodeModeMask;
        /// <summary>
        /// DSP最大码流能力
        /// </summary>
        public uint dwStreamCap;
        /// <summary>
        /// 每个通道可以选择的图像尺寸，掩码表示
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public uint[] dwImageSizeMask_Assi;
        /// <summary>
        /// 设备支持的最大编码能力
        /// </summary>
        public uint dwMaxEncodePower;
        /// <summary>
        /// 支持的视频通道的最大数。
        /// </summary>
        public ushort wMaxSupportChannel;
        /// <summary>
        /// 最多支持同步设置的通道数，为0表示不支持
        /// </summary>
        public ushort wChannelMaxSetSync;
        /// <summary>
        /// 每种分辨率下设备能编码的最大帧率
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] bMaxFrameOfImageSize;
        /// <summary>
        /// 编码能力
        /// </summary>
        public byte bEncodeCap;
        /// <summary>
        /// 95 reserved chars, one byte each under the default Ansi marshalling, bring the struct to
        /// 280 bytes (148 + 4 + 32 + 1 + 95). That total must match the native size.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 95)]
        public char[] reserved;
    }
}
