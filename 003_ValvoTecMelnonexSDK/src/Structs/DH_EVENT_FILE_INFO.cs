/*
 * Per-file details for a traffic event: four single-byte fields, a NetSDKCS NET_TIME_EX timestamp
 * and a group id.
 */
namespace ValvoTec.MelnonexSDK.Structs
{
    /// <summary>
    /// 智能分析事件文件接口(交通)过车信息
    /// </summary>
    public struct DH_EVENT_FILE_INFO
    {
        public byte bCount;
        public byte bIndex;
        public byte bFileTag;
        public byte bFileType;
        public NetSDKCS.NET_TIME_EX stuFileTime;
        /// <summary>
        /// 序列号
        /// </summary>
        public uint nGroupId;
    }
}
