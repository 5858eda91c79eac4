namespace ValvoTec.MelnonexSDK.Structs
{
    /// <summary>
    /// 布防时间段
    /// </summary>
    public struct DH_TSECT
    {
        /// <summary>
        /// 时间段开关
        /// </summary>
        public int bEnable;
        /// <summary>
        /// 表示此时间段的起始小时
        /// </summary>
        public int iBeginHour;
        /// <summary>
        /// 表示此时间段的起始分钟
        /// </summary>
        public int iBeginMin;
        /// <summary>
        /// 表示此时间段的起始秒
        /// </summary>
        public int iBeginSec;
        /// <summary>
        /// 表示此时间段的结束小时
        /// </summary>
        public int iEndHour;
        /// <summary>
        /// 表示此时间段的结束分钟
        /// </summary>
        public int iEndMin;
        /// <summary>
        /// 表示此时间段的结束秒
        /// </summary>
        public int iEndSec;
    }
}
