using System.Runtime.InteropServices;

namespace ValvoTec.MelnonexSDK.Structs
{
    /// <summary>
    /// Three 4-byte uint weights plus 28 reserved bytes make a 40-byte record, which
    /// EVENT_JUNCTION_CUSTOM_INFO embeds.
    /// </summary>
    public struct EVENT_CUSTOM_WEIGHT_INFO
    {
        /// <summary>
        /// 毛重(kg)
        /// </summary>
        public uint dwRoughWeight;

        /// <summary>
        /// 皮重(kg)
        /// </summary>
        public uint dwTareWeight;

        /// <summary>
        /// 净重(kg)
        /// </summary>
        public uint dwNetWeight;

        /// <summary>
        /// 保留字段
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 28)]
        public byte[] bReserved;
    }
}
