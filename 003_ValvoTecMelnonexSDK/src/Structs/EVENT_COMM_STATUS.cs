/*
 * Holds a seat occupant's smoking and calling codes as single bytes, followed by 14 reserved chars
 * marshalled as a fixed inline array; field order sets the layout.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnonexSDK.Structs
{
    public struct EVENT_COMM_STATUS
    {
        /// <summary>
        /// 座位上人的吸烟情况,0：未知，1：没有吸烟；2：吸烟
        /// </summary>
        public byte bySmoking;
        
        /// <summary>
        /// 座位上人的打电话情况，0：未知，1：没有打电话；2：打电话
        /// </summary>
        public byte byCalling;

        /// <summary>
        /// 保留字段
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 14)] 
        public char[] szReserved; 
    }
}
