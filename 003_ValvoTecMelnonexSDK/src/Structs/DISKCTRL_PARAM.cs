using NetSDKCS;

namespace ValvoTec.MelnonexSDK.Structs
{
    /// <summary>
    /// 磁盘控制信息
    /// </summary>
    public struct DISKCTRL_PARAM
    {
        /// <summary>
        /// 结构体大小
        /// </summary>
        public uint dwSize;
        /// <summary>
        /// 磁盘号
        /// </summary>
        public int nIndex;
        /// <summary>
        /// 磁盘控制命令:0:获取磁盘信息 1:修复 2:卸载区间 3:从不醒状态唤醒硬盘
        /// </summary>
        public int ctrlType;
        /// <summary>
        /// 磁盘信息
        /// </summary>
        public NET_DEV_DISKSTATE stuDisk;
    }
}
