namespace ValvoTec.MelnonexSDK.Structs
{
    /// <summary>
    /// 分辨率结构体
    /// </summary>
    public struct DH_RESOLUTION_INFO
    {
        /// <summary>
        /// 宽度
        /// </summary>
        public ushort snWidth;
        /// <summary>
        ///定义高度
        /// </summary>
        public ushort snHight;
    }
}
