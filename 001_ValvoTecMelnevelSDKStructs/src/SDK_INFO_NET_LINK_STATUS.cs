namespace ValvoTec.MelnevelSDK.Structs
{
    /// <summary>
    /// 网络连接状态
    /// </summary>
    public enum SDK_INFO_NET_LINK_STATUS : int
    {
        /// <summary>
        /// The implicit values are 0 through 2, and INVALID jumps to 9.
        /// </summary>
        SDK_INFO_NET_LINK_OK = 0, // 已连接
        SDK_INFO_NET_LINK_FAILED, // 连接失败
        SDK_INFO_NET_LINK_NO_DEVICE, // 未检测到网线插入
        SDK_INFO_NET_LINK_INVALID = 9, // 错误参数
    }
}
