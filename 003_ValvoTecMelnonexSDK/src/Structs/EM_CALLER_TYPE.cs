namespace ValvoTec.MelnonexSDK.Structs
{
    /// <summary>
    /// 报警设备信息类型
    /// </summary>
    public enum EM_CALLER_TYPE
    {
        /// <summary>
        /// 0 is the only named value and also the default for a field of this type.
        /// </summary>
        EM_CALLER_DEVICE = 0,   // 摄像头
    }
}
