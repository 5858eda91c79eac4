/*
 * Describes one event attachment as a type and a rectangle, then 20 reserved bytes that marshal as
 * a fixed inline array; structs lay out fields in declared order.
 */
using System.Runtime.InteropServices;
using NetSDKCS;

namespace ValvoTec.MelnonexSDK.Structs
{
    public struct EVENT_COMM_ATTACHMENT
    {
        /// <summary>
        /// 类型
        /// </summary>
        public NetSDKCS.EM_COMM_ATTACHMENT_TYPE emAttachmentType;
        
        /// <summary>
        /// 框
        /// </summary>
        public NET_RECT stuRect;

        /// <summary>
        /// 保留位
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
        public byte[] bReserved;
    }
}
