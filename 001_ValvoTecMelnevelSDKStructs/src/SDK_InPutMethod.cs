namespace ValvoTec.MelnevelSDK.Structs
{
    /// <summary>
    /// 输入法类型
    /// </summary>
    public enum SDK_InPutMethod : int
    {
        /// <summary>
        /// Value 0. NR counts the methods and is not itself a method.
        /// </summary>
        SDK_NO_SUPPORT_CHINESE, // 不支持中文输入法
        SDK_NO_SUPPORT_NR,
    }
}
