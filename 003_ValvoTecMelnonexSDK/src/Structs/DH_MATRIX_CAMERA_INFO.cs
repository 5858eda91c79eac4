/*
 * One matrix video channel record with fixed 128-char name and id buffers, channel numbers, an
 * inline remote device and stream and channel types; DH_OUT_MATRIX_GET_CAMERAS points to an array
 * of these.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnonexSDK.Structs
{
    /// <summary>
    /// 矩阵通道信息
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct DH_MATRIX_CAMERA_INFO
    {
        /// <summary>
        /// 结构体大小
        /// </summary>
        public uint dwSize;
        /// <summary>
        /// 视频通道名称
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public char[] szName;
        /// <summary>
        /// 本地通道时可为ip,unique,或"NULL"
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public char[] szDevID;
        /// <summary>
        /// 控制用通道标识
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public char[] szControlID;
        /// <summary>
        /// 视频通道号，使用dhnetsdk.h里经DECODER_CHANNEL_TCP相位后的值
        /// </summary>
        public int nChannelID;
        public int nUniqueChannel;
        /// <summary>
        /// An int rather than bool, so it keeps four bytes in the native layout; test it against
        /// zero.
        /// </summary>
        public int bRemoteDevice;
        /// <summary>
        /// Embedded by value, so its fields, including the pstuVideoInputs pointer, sit inside this
        /// record.
        /// </summary>
        public DH_REMOTE_DEVICE stuRemoteDevice;
        /// <summary>
        /// 0-主码流,1-辅码流
        /// </summary>
        public NET_STREAM_TYPE emStreamType;
        /// <summary>
        /// 0-模拟量通道,1-数字通道CA系列支持的字段
        /// </summary>
        public NET_LOGIC_CHN_TYPE emChannelType;
    }
}
