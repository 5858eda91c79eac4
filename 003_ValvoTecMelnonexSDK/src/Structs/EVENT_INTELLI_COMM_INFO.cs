/*
 * Pairs an event's subject class with a preset number and 124 reserved bytes marshalled inline;
 * fields lay out in declared order, so none may be reordered.
 */
using System.Runtime.InteropServices;
using NetSDKCS;

namespace ValvoTec.MelnonexSDK.Structs
{
    public struct EVENT_INTELLI_COMM_INFO
    {
        /// <summary>
        /// 事件主体类型
        /// </summary>
        public EM_CLASS_TYPE emClassType;
    
        /// <summary>
        /// 预置点号 [ 0, 255 ]
        /// </summary>
        public int nPresetID;
    
        /// <summary>
        /// 保留字节
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 124)]
        public byte[] bReserved;
    }
}
