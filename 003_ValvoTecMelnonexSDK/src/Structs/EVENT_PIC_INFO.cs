namespace ValvoTec.MelnonexSDK.Structs
{
    /// <summary>
    /// 图片文件信息
    /// </summary>
    public struct EVENT_PIC_INFO
    {
        /// <summary>
        /// 偏移
        /// </summary>
        public uint nOffset;
        
        /// <summary>
        /// 长度
        /// </summary>
        public uint nLength;
    }
}
