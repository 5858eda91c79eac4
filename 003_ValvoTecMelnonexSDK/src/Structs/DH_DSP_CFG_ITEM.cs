/*
 * Per-channel encode capability: two 32-byte arrays of bit flags for the main and extra streams,
 * then 128 reserved bytes, 192 bytes in all.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnonexSDK.Structs
{
    /// <summary>
    /// 单路通道编码配置能力
    /// </summary>
    public struct DH_DSP_CFG_ITEM
    {
        /// <summary>
        /// 主码流,按照bit位表示,
        /// 从最低位开始每位代表不同的值，更高一位的值是低一位的2倍，
        /// 例如:bit0代表Qcif,bit1代表Cif,bit2代表D1，bit3代表2XD1
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] bMainFrame;
        /// <summary>
        /// 辅码流,分辨率枚举,
        /// 按照bit位表示,从最低位开始每位代表不同的值，更高一位的值是低一位的2倍
        /// 例如：bit0代表Qcif,bit1代表Cif,bit2代表D1，bit3代表2XCIF
        /// bit4代表Uxga,bit5代表Ovga,bit6代表Svga,bit7代表Dcif,
        /// bit8代表720p,bit9代表1080P
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] bExtraFrame;
        /// <summary>
        /// Every field is byte-sized, so there is no padding and the 192-byte total is exact.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public byte[] bReserved;
    }
}
