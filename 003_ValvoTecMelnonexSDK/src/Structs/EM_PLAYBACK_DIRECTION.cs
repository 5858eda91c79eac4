namespace ValvoTec.MelnonexSDK.Structs
{
    /// <summary>
    /// FORWARD is 0, the value of a default-initialised field.
    /// </summary>
    public enum EM_PLAYBACK_DIRECTION
    {
        /// <summary>
        /// 正向
        /// </summary>
        EM_PLAYBACK_DIRECTION_FORWARD = 0,
        /// <summary>
        /// 逆向
        /// </summary>
        EM_PLAYBACK_DIRECTION_REVERSE = 1,
    }
}
