namespace ValvoTec.MelnonexSDK.Structs
{
    /// <summary>
    /// Values after NONE are implicit, PRESET 1 through QUICKFOCUS 6; adding a member anywhere but
    /// the end shifts later codes.
    /// </summary>
    public enum EM_PTZ_LINK_TYPE
    {
        /// <summary>
        /// 无
        /// </summary>
        EM_PTZ_LINK_TYPE_NONE = 0,

        /// <summary>
        /// 预置点
        /// </summary>
        EM_PTZ_LINK_TYPE_PRESET,

        /// <summary>
        /// 巡迹
        /// </summary>
        EM_PTZ_LINK_TYPE_TOUR,

        /// <summary>
        /// 巡航
        /// </summary>
        EM_PTZ_LINK_TYPE_PATTERN,

        /// <summary>
        /// 变倍舞动
        /// </summary>
        EM_PTZ_LINK_TYPE_ZOOM,

        /// <summary>
        /// 单景
        /// </summary>
        EM_PTZ_LINK_TYPE_SINGLESCENE,
        
        /// <summary>
        /// 快速聚焦
        /// </summary>
        EM_PTZ_LINK_TYPE_QUICKFOCUS,
    }
}
