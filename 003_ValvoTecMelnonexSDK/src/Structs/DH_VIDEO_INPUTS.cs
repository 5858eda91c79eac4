using System.Runtime.InteropServices;

namespace ValvoTec.MelnonexSDK.Structs
{
    /// <summary>
    /// 更新配置信息，请注意用DH_MATRIX_CAMERA_INFO替换
    /// </summary>
    public struct DH_VIDEO_INPUTS
    {
        /// <summary>
        /// 结构体大小
        /// </summary>
        public uint dwSize;
        /// <summary>
        /// 视频通道名称
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public char[] szChnName;
        /// <summary>
        /// All text fields are inline Ansi buffers of one byte per char, so the struct marshals to
        /// 4888 bytes. A pstuVideoInputs buffer for nMaxVideoInputCount = 10 needs 48880 bytes.
        /// </summary>
        public int bEnable;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public char[] szControlID;
        /// <summary>
        /// 主码流 URL
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 260)]
        public char[] szMainStreamUrl;
        /// <summary>
        /// 辅码流 URL
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 260)]
        public char[] szExtraStreamUrl;
        /// <summary>
        /// 备用主码流数
        /// </summary>
        public int nOptionalMainUrlCount;
        /// <summary>
        /// 备用主码流 URL 参考*****
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2080)]
        public char[] szOptionalMainUrls;
        /// <summary>
        /// 备用辅码流数
        /// </summary>
        public int nOptionalExtraUrlCount;
        /// <summary>
        /// 备用辅码流 URL 参考*****
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2080)]
        public char[] szOptionalExtraUrls;
    }
}
