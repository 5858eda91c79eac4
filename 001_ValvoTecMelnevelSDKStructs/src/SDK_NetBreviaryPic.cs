/*
 * Describes a thumbnail request: channel and picture count as ints, then start and end times.
 */
namespace ValvoTec.MelnevelSDK.Structs
{
    public struct SDK_NetBreviaryPic
    {
        public int iChannel;                     // from 0 to 15
        public int iNumJpg;                        // 产生缩略图的个数
        public SDK_SYSTEM_TIME startTime;      // 开始时间
        public SDK_SYSTEM_TIME endTime;        // 结束时间
    }
}
