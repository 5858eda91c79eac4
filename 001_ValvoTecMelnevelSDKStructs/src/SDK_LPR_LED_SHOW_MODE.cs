namespace ValvoTec.MelnevelSDK.Structs
{
    /// <summary>
    /// 公共:Led显示模式
    /// </summary>
    public enum SDK_LPR_LED_SHOW_MODE
    {
        /// <summary>
        /// The values run 0 through 7, in declaration order. Inserting a mode renumbers every mode
        /// after it.
        /// </summary>
        LPR_LED_MODE_TIME, // 时间显示
        LPR_LED_MODE_VEH_LEFT, // 车位剩余个数
        LPR_LED_MODE_PLATE_CODE, // 车牌号显示
        LPR_LED_MODE_WELCOME, // 欢迎字段显示
        LPR_LED_MODE_VEH_PAY, // 车辆收费信息显示
        LPR_LED_MODE_VEH_TIME, // 车辆临停时间显示
        LPR_LED_MODE_VEH_PERIOD,
        LPR_LED_MODE_CUSTOM,    // 自定义显示

        LPR_LED_SHOW_MODE_MAX
    };
}
