namespace ValvoTec.MelnevelSDK.Structs
{
    /// <summary>
    /// 分区配置
    /// </summary>
    public enum SDK_FileSystemDriverTypes : int
    {
        /// <summary>
        /// The implicit values run 0 to 4. UNUSED is set apart at 0xFF, so it never collides with a
        /// real type.
        /// </summary>
        SDK_DRIVER_READ_WRITE = 0, // 读写
        SDK_DRIVER_READ_ONLY, // 只读
        SDK_DRIVER_EVENTS, // 事件
        SDK_DRIVER_REDUNDANT, // 冗余
        SDK_DRIVER_SNAPSHOT, // 抓图
        SDK_DRIVER_TYPE_NR,
        SDK_DRIVER_UNUSED = 0xFF, // 未使用
    }
}
