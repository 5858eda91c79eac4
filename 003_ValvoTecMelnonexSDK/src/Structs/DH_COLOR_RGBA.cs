namespace ValvoTec.MelnonexSDK.Structs
{
    /// <summary>
    /// Each channel is a full 32-bit int, so the struct is 16 bytes, not four.
    /// </summary>
    public struct DH_COLOR_RGBA
    {
        /// <summary>
        /// 红
        /// </summary>
        public int nRed;
        /// <summary>
        /// 绿
        /// </summary>
        public int nGreen;
        /// <summary>
        /// 蓝
        /// </summary>
        public int nBlue;
        /// <summary>
        /// 透明度
        /// </summary>
        public int nAlpha;
    }
}
