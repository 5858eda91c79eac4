namespace ValvoTec.MelnevelSDK.Structs
{
    /// <summary>
    /// 无线IPC的IP配置结构体
    /// </summary>
    public struct SDK_IPSetCfg
    {
        /// <summary>
        /// The channel and device type are followed by the nested network and login records, in
        /// that order.
        /// </summary>
        public int ch; // 通道编号
        public int devtype; // 设备类型
        public SDK_CONFIG_NET_COMMON netcfg; // 网络配置
        public SDK_LOGIN_CFG loginPram; // 无线IPC要查找的登录名、密码
    }
}
