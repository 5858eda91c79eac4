/*
 * Wraps the custom weight record, three uint weights plus 28 reserved bytes, and adds 60 reserved
 * bytes of its own, all laid out inline.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnonexSDK.Structs
{
    public struct EVENT_JUNCTION_CUSTOM_INFO
    {
        /// <summary>
        /// 自定义称重信息
        /// </summary>
        public EVENT_CUSTOM_WEIGHT_INFO stuWeightInfo;

        /// <summary>
        /// 保留字段
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 60)]
        public byte[] bReserved;
    }
}
