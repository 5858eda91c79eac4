/*
 * Log query: a type filter, a start position, and begin and end time bounds.
 */
namespace ValvoTec.MelnevelSDK.Structs
{
    public struct SDK_LogSearchCondition
    {
        public int nType; // 日志类型，为0时为查询所有日志类型
        public int iLogPosition; // 获取第几条日志，如果条数多于128条分次获取
        public SDK_SYSTEM_TIME stBeginTime; // 日志起始时间
        public SDK_SYSTEM_TIME stEndTime; // 日志结束时间
    }
}
