namespace ValvoTec.MelnonexSDK.Structs
{
    /// <summary>
    /// 外部传感器输入报警
    /// </summary>
    public enum EM_SENSOR_TYPE
    {
        EM_SENSOR_TYPE_UNKNOWN = 0,		//未知

        /// <summary>
        /// NC takes 1 and NO takes 2 implicitly.
        /// </summary>
        EM_SENSOR_TYPE_NC		    ,	//常闭
        EM_SENSOR_TYPE_NO		    ,	//常开
    }
}
