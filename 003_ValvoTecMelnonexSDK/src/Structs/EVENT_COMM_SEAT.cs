using System.Runtime.InteropServices;
using NetSDKCS;

namespace ValvoTec.MelnonexSDK.Structs
{
    /// <summary>
    /// Field order is the native layout; szReserved marshals as 24 one-byte chars under the default
    /// ANSI char set.
    /// </summary>
    public struct EVENT_COMM_SEAT
    {
        /// <summary>
        /// 是否包含吸烟, 打电话的详细信息
        /// </summary>
        public int bEnable;
        
        /// <summary>
        /// 座位类型
        /// </summary>
        public EM_COMMON_SEAT_TYPE emSeatType;
    
        /// <summary>
        /// 吸烟, 打电话状态
        /// </summary>
        public EVENT_COMM_STATUS stStatus;

        /// <summary>
        /// 安全带状态
        /// </summary>
        public NET_SAFEBELT_STATE emSafeBeltStatus;

        /// <summary>
        /// 遮阳板状态
        /// </summary>
        public NET_SUNSHADE_STATE emSunShadeStatus;
    
        /// <summary>
        /// 保留字段
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 24)]
        public char[] szReserved;
    }
}
