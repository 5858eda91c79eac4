namespace ValvoTec.MelnevelSDK.Structs
{
    /// <summary>
    /// 设防撤防类型
    /// </summary>
    public enum SDK_GUARDTYEP : int
    {
        /// <summary>
        /// Values 0 through 3 map in order to off, 10, 30 and 60 minutes. SDK_MAX is only a count.
        /// </summary>
        SDK_FORBID = 0, // 禁止
        SDK_TEN_MIN, // 10分钟
        SDK_THIRTY_MIN, // 30分钟
        SDK_SIXTY_MIN, // 60分钟
        SDK_MAX
    }
}
