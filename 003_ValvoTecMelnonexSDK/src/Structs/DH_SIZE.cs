namespace ValvoTec.MelnonexSDK.Structs
{
    /// <summary>
    /// 画圆大小
    /// </summary>
    public struct DH_SIZE
    {
        /// <summary>
        /// 宽
        /// </summary>
        public int nWidth;
        /// <summary>
        /// 高
        /// </summary>
        public int nHeight;
    }
}
