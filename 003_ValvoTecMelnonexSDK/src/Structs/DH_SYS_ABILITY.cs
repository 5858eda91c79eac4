namespace ValvoTec.MelnonexSDK.Structs
{
    /// <summary>
    /// 设备系统属性断面
    /// </summary>
    public enum DH_SYS_ABILITY
    {
        /// <summary>
        /// Used as bit positions. DH_DEV_ENABLE_INFO tests watermark support with IsFucEnable[0]
        /// &amp; (1 &lt;&lt; 17), which is 0x20000.
        /// </summary>
        ABILITY_WATERMARK_CFG = 17,//水印功能
        ABILITY_WIRELESS_CFG = 18,//无线模块功能
        ABILITY_DEVALL_INFO = 26, //设备所有信息
        ABILITY_CARD_QUERY = 256, //交易卡号查询
        ABILITY_MULTIPLAY = 257, //多画面预览能力
        ABILITY_QUICK_QUERY_CFG = 258,
        ABILITY_INFRARED = 289, //前端红外检测功能
        ABILITY_TRIGGER_MODE = 305, //前端触发模式
        ABILITY_DISK_SUBAREA = 321, //硬盘分区错略能力
        ABILITY_DSP_CFG = 337, //编码详细配置能力
        ABILITY_STREAM_MEDIA = 353, //可下发媒体流特征集
    }
}
